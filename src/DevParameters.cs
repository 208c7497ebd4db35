/*
 * Holds the transmitter's settings and readings as process-wide static fields. It sets their
 * defaults and fills range tables per input type, and it converts values between units and between
 * plain text and the packed 6-bit tag format. Init must run first, because it allocates TAG and
 * the three tables that CreateMaxMinValues fills. The PV conversions choose a converter from the
 * static InputType, while the Temp, Ohm and Milivolt helpers depend only on their Unit argument.
 */
namespace KC200H_Konfigurasyon
{
    public class DevParameters
    {
        public static float PV;
        public static float SV;
        public static float CUR;
        public static float Zero;
        public static float Span;
        public static float PVDamp;
        public static float SVDamp;
        public static float OHMValue;
        public static float CJValue;
        public static float PVMax;
        public static float PVMin;
        public static float SVMax;
        public static float SVMin;
        public static short InputType;
        public static short PVUnit;
        public static short PVAlarm;
        public static short RTConnType;
        public static short SVUnit;
        public static short CJType;
        public static short Status;
        /// <summary>
        /// Six packed bytes, one per short, which is the shape ConvertASCIItoPacked returns.
        /// </summary>
        public static short[] TAG;
        public static short CMD;
        public static short DOUT;
        public static short ADACL;
        public static short ADACH;
        public static short CH1;
        public static short CH2;
        public static short CH3;
        public static short CH4;
        public static short MV0CR;
        public static short MV50CR;
        public static short R390G32CR;
        public static short R390G16CR;
        public static short R390G8CR;
        public static short R390G4CR;
        public static short R0CR;
        public static short L0CR;
        public static short A0CR;
        public static short CMD1;
        public static short Byte1;
        public static short Byte2;
        public static short Byte3;
        /// <summary>
        /// Each table has 22 entries, the same count as the InputType values 0–21 that
        /// ConvertPVValue handles; all three stay null until Init runs.
        /// </summary>
        public static float[] MaxValues;
        public static float[] MinValues;
        public static float[] SpanValues;

        public static void Init()
        {
            // Each byte is filled with 0xFF, so unpacking gives eight 6-bit values of 63, which
            // reads as eight '?' characters.
            DevParameters.TAG = new short[6];
            for (int index = 0; index < 6; ++index)
                DevParameters.TAG[index] = 0xFF;
            DevParameters.MaxValues = new float[22];
            DevParameters.MinValues = new float[22];
            DevParameters.SpanValues = new float[22];
            // This call must come after the three allocations above; without them
            // CreateMaxMinValues throws NullReferenceException.
            DevParameters.CreateMaxMinValues();
            DevParameters.Zero = 0.0f;
            DevParameters.Span = 100f;
            DevParameters.PVDamp = 0.0f;
            DevParameters.SVDamp = 0.0f;
            DevParameters.OHMValue = 0.0f;
            DevParameters.CJValue = 0.0f;
            // Init resets only these settings; PV, SV, CUR, the Max/Min readings and the
            // calibration and command shorts keep their current values, which are zero on first
            // use.
            DevParameters.InputType = 1;
            // Unit 32 takes the pass-through path in every converter, so values stay unchanged
            // until another unit is stored.
            DevParameters.PVUnit = 32;
            DevParameters.PVAlarm = 0;
            DevParameters.RTConnType = 3;
            DevParameters.SVUnit = 32;
            DevParameters.CJType = 0;
        }

        /// <summary>
        /// Entries 0–3 share −200..840 with span 25, entries 4–9 share −60..240 with span 25, and
        /// entries 10–21 have their own limits. This method does not check that Min is below Max.
        /// </summary>
        public static void CreateMaxMinValues()
        {
            DevParameters.MinValues[0] = -200f;
            DevParameters.MinValues[1] = -200f;
            DevParameters.MinValues[2] = -200f;
            DevParameters.MinValues[3] = -200f;
            DevParameters.MinValues[4] = -60f;
            DevParameters.MinValues[5] = -60f;
            DevParameters.MinValues[6] = -60f;
            DevParameters.MinValues[7] = -60f;
            DevParameters.MinValues[8] = -60f;
            DevParameters.MinValues[9] = -60f;
            DevParameters.MinValues[10] = 100f;
            DevParameters.MinValues[11] = -200f;
            DevParameters.MinValues[12] = -200f;
            DevParameters.MinValues[13] = -200f;
            DevParameters.MinValues[14] = -200f;
            DevParameters.MinValues[15] = -200f;
            DevParameters.MinValues[16] = -200f;
            DevParameters.MinValues[17] = -200f;
            DevParameters.MinValues[18] = -200f;
            DevParameters.MinValues[19] = -200f;
            DevParameters.MinValues[20] = -200f;
            DevParameters.MinValues[21] = 0.0f;
            DevParameters.MaxValues[0] = 840f;
            DevParameters.MaxValues[1] = 840f;
            DevParameters.MaxValues[2] = 840f;
            DevParameters.MaxValues[3] = 840f;
            DevParameters.MaxValues[4] = 240f;
            DevParameters.MaxValues[5] = 240f;
            DevParameters.MaxValues[6] = 240f;
            DevParameters.MaxValues[7] = 240f;
            DevParameters.MaxValues[8] = 240f;
            DevParameters.MaxValues[9] = 240f;
            DevParameters.MaxValues[10] = 1800f;
            DevParameters.MaxValues[11] = 1000f;
            DevParameters.MaxValues[12] = 1120f;
            DevParameters.MaxValues[13] = 1360f;
            DevParameters.MaxValues[14] = 900f;
            DevParameters.MaxValues[15] = 1300f;
            DevParameters.MaxValues[16] = 1760f;
            DevParameters.MaxValues[17] = 1760f;
            DevParameters.MaxValues[18] = 400f;
            DevParameters.MaxValues[19] = 600f;
            DevParameters.MaxValues[20] = 1000f;
            DevParameters.MaxValues[21] = 5000f;
            DevParameters.SpanValues[0] = 25f;
            DevParameters.SpanValues[1] = 25f;
            DevParameters.SpanValues[2] = 25f;
            DevParameters.SpanValues[3] = 25f;
            DevParameters.SpanValues[4] = 25f;
            DevParameters.SpanValues[5] = 25f;
            DevParameters.SpanValues[6] = 25f;
            DevParameters.SpanValues[7] = 25f;
            DevParameters.SpanValues[8] = 25f;
            DevParameters.SpanValues[9] = 25f;
            DevParameters.SpanValues[10] = 100f;
            DevParameters.SpanValues[11] = 50f;
            DevParameters.SpanValues[12] = 50f;
            DevParameters.SpanValues[13] = 50f;
            DevParameters.SpanValues[14] = 50f;
            DevParameters.SpanValues[15] = 50f;
            DevParameters.SpanValues[16] = 100f;
            DevParameters.SpanValues[17] = 100f;
            DevParameters.SpanValues[18] = 50f;
            DevParameters.SpanValues[19] = 50f;
            DevParameters.SpanValues[20] = 25f;
            DevParameters.SpanValues[21] = 50f;
        }

        /// <summary>
        /// Unit 33 gives Value×1.8+32 (100 → 212), 34 gives Value×1.8+491.67 (100 → 671.67) and 35
        /// adds 273.1 (100 → 373.1); any other code returns Value unchanged.
        /// </summary>
        public static float ConvertTempValue(float Value, short Unit)
        {
            switch (Unit)
            {
                case 33:
                    return Value * 1.8f + 32f;
                case 34:
                    return Value * 1.8f + 491.67f;
                case 35:
                    return Value + 273.1f;
                default:
                    return Value;
            }
        }

        /// <summary>
        /// Only unit 163 changes the value, dividing it by 1000 (2500 → 2.5); ConvertOhmValue1
        /// multiplies it back.
        /// </summary>
        public static float ConvertOhmValue(float Value, short Unit)
        {
            if (Unit != 163)
                return Value;
            return Value / 1000f;
        }

        /// <summary>
        /// Works the same way, keyed on unit 58 (1500 → 1.5).
        /// </summary>
        public static float ConvertMilivoltValue(float Value, short Unit)
        {
            if (Unit != 58)
                return Value;
            return Value / 1000f;
        }

        /// <summary>
        /// The branch is chosen by the static InputType, not by Unit: types 0–19 are temperature,
        /// 20 is millivolt, 21 is ohm, and any other type passes through. For example, InputType 20
        /// with Unit 33 returns Value unchanged.
        /// </summary>
        public static float ConvertPVValue(float Value, short Unit)
        {
            if (DevParameters.InputType >= 0 && DevParameters.InputType <= 19)
                return DevParameters.ConvertTempValue(Value, Unit);
            if (DevParameters.InputType == 20)
                return DevParameters.ConvertMilivoltValue(Value, Unit);
            if (DevParameters.InputType == 21)
                return DevParameters.ConvertOhmValue(Value, Unit);
            return Value;
        }

        /// <summary>
        /// Reverses ConvertTempValue: 212 with unit 33 gives (212−32)/1.8 = 100. Round trips match
        /// only up to float rounding.
        /// </summary>
        public static float ConvertTempValue1(float Value, short Unit)
        {
            switch (Unit)
            {
                case 33:
                    return (Value - 32f) / 1.8f;
                case 34:
                    return (Value - 491.67f) / 1.8f;
                case 35:
                    return Value - 273.1f;
                default:
                    return Value;
            }
        }

        public static float ConvertOhmValue1(float Value, short Unit)
        {
            if (Unit != 163)
                return Value;
            return Value * 1000f;
        }

        public static float ConvertMilivoltValue1(float Value, short Unit)
        {
            if (Unit != 58)
                return Value;
            return Value * 1000f;
        }

        /// <summary>
        /// Uses the same InputType dispatch with the inverse converters, so InputType must not
        /// change between converting a value out and back.
        /// </summary>
        public static float ConvertPVValue1(float Value, short Unit)
        {
            if (DevParameters.InputType >= 0 && DevParameters.InputType <= 19)
                return DevParameters.ConvertTempValue1(Value, Unit);
            if (DevParameters.InputType == 20)
                return DevParameters.ConvertMilivoltValue1(Value, Unit);
            if (DevParameters.InputType == 21)
                return DevParameters.ConvertOhmValue1(Value, Unit);
            return Value;
        }

        /// <summary>
        /// Every three bytes form one 24-bit group, high byte first, that yields four characters,
        /// so length 6 gives eight characters. length should be a multiple of 3 and within Ary.
        /// </summary>
        public static string ConvertPackedtoASCII(short[] Ary, int length)
        {
            int[] groups = new int[length / 3];
            char[] chars = new char[4 * (length / 3)];
            for (int index = 0; index < length; index += 3)
                groups[index / 3] = Ary[index] << 16 & 0xFF0000 | Ary[index + 1] << 8 & 0xFF00 | Ary[index + 2] & byte.MaxValue;
            int end = chars.Length;
            for (int index = 0; index < chars.Length; ++index)
            {
                // Character i takes the 6 bits of group i/4, most significant first. Values 0–31
                // are raised by '@' (64); values 32–63 are kept. Example: 0x04,0x20,0x20 →
                // 0x042020 → 1,2,0,32 → 'A','B','@',' '.
                chars[index] = (char)(groups[index / 4] >> 6 * (3 - index % 4) & 63);
                if (chars[index] >= 0 && chars[index] <= 31)
                    chars[index] += '@';
                // end marks where the current run of spaces began, and any other character resets
                // it, so only trailing spaces are cut: the example above returns "AB@".
                if (chars[index] == 32)
                {
                    if (end == chars.Length)
                        end = index;
                }
                else
                    end = chars.Length;
            }

            return new string(chars, 0, end);
        }

        /// <summary>
        /// Packs the first eight characters into elements 0–5; any later elements stay zero, so
        /// length must be at least 6. A null Value throws on ToCharArray.
        /// </summary>
        public static short[] ConvertASCIItoPacked(string Value, int length)
        {
            short[] packed = new short[length];
            char[] padded = new char[4 * (length / 3)];
            char[] chars = Value.ToCharArray();
            for (int index = 0; index < chars.Length; ++index)
            {
                // This mirrors unpacking: 'A' (65) becomes 1 and '@' becomes 0, while codes up to
                // 63, including space and digits, are kept.
                if (chars[index] > 63)
                    chars[index] -= '@';
            }

            for (int index = 0; index < padded.Length; ++index)
            {
                // Short text is padded with spaces, which unpack as trailing spaces and are
                // trimmed again.
                if (index < chars.Length)
                    padded[index] = chars[index];
                else
                    padded[index] = ' ';
            }

            // Four characters, each masked to 6 bits, form one group that is split high byte
            // first. "AB@" gives 1,2,0,32 → 0x04,0x20,0x20, and the four padding spaces give
            // 0x820820 → 0x82,0x08,0x20.
            int group1 = padded[0] << 18 & 0xFC0000 | padded[1] << 12 & 0x3F000 | padded[2] << 6 & 0xFC0 |
                         padded[3] & 63;
            packed[0] = (short)(group1 >> 16 & byte.MaxValue);
            packed[1] = (short)(group1 >> 8 & byte.MaxValue);
            packed[2] = (short)(group1 & byte.MaxValue);
            int group2 = padded[4] << 18 & 0xFC0000 | padded[5] << 12 & 0x3F000 |
                         padded[6] << 6 & 0xFC0 | padded[7] & 63;
            packed[3] = (short)(group2 >> 16 & byte.MaxValue);
            packed[4] = (short)(group2 >> 8 & byte.MaxValue);
            packed[5] = (short)(group2 & byte.MaxValue);
            return packed;
        }
    }
}
