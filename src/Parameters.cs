/*
 * Holds a twelve-byte parameter block and exposes each field as a property that reads or writes
 * specific bytes or bits, scaling and clamping the two-byte fractional values. The constructor
 * fills the defaults through those same properties. GetBytes serializes the first Length bytes
 * into one output byte per bit. Length is not set by the constructor, so it starts at zero and
 * GetBytes returns an empty array until a caller sets it.
 */
using System;

namespace LampreyEelActivator
{

    public class Parameters
    {
        /// <summary>
        /// Prefix sizes of the block: three bytes reach the flags byte, eight reach the end of
        /// RunPeriod, and twelve cover every field.
        /// </summary>
        public const int OnOffLength = 3;
        public const int PartialLength = 8;
        public const int FullLength = 12;

        /// <summary>
        /// Backing store shared by all properties; each two-byte value is stored low byte first.
        /// </summary>
        private readonly byte[] data;

        // byte 0
        public int Header => data[0];

        // byte 1
        public int Length
        {
            get => data[1];
            // Values outside 0-255 wrap, since the cast keeps only the low eight bits.
            set => data[1] = (byte)value;
        }

        // byte 2, bit 7
        public bool UnlockFlag
        {
            get => GetBit(2, 7);
            set => SetBit(2, 7, value);
        }

        // byte 2, bit 2
        public bool TempFlag
        {
            get => GetBit(2, 2);
            set => SetBit(2, 2, value);
        }

        // byte 2, bit 1
        public bool VoltFlag
        {
            get => GetBit(2, 1);
            set => SetBit(2, 1, value);
        }

        // byte 2, bit 0
        public bool OnFlag
        {
            get => GetBit(2, 0);
            set => SetBit(2, 0, value);
        }

        // byte 3, range 0 - 255
        public int Initial
        {
            get => data[3];
            set => data[3] = (byte)value;
        }

        // byte 4 - 5, range 0.0 - 4660.3
        public double HibTime
        {
            get
            {
                double value = 0;
                value += 256 * data[5];
                value += data[4];
                // Multiplies by the reciprocal of the setter's 14.0625 factor, converting the raw
                // 16-bit count back to the property's units.
                value *= 0.07111111111111111;
                return value;
            }
            set
            {
                // Adding 0.5 makes the truncating byte casts round to nearest, and the clamp keeps
                // the count within two bytes; 1.0 becomes 14.5625, stored as high 0 and low 14,
                // which reads back as about 0.9956.
                value *= 14.0625;
                value += 0.5;
                value = Math.Max(value, 0);
                value = Math.Min(value, 65535.9);
                data[5] = (byte)(value / 256);
                value -= 256 * data[5];
                data[4] = (byte)value;
            }
        }

        // byte 6 - 7, range 0.0 - 255.99
        public double RunPeriod
        {
            get
            {
                double value = 0;
                value += 256 * data[7];
                value += data[6];
                value /= 256.0;
                return value;
            }
            set
            {
                // Stored as 16-bit fixed point with eight fraction bits; 3.0 becomes 768.5, giving
                // high byte 3 and low byte 0.
                value *= 256;
                value += 0.5;
                value = Math.Max(value, 0);
                value = Math.Min(value, 65535.9);
                data[7] = (byte)(value / 256);
                value -= 256 * data[7];
                data[6] = (byte)value;
            }
        }

        // byte 8, range 0 - 255
        public int CalInterval
        {
            get => data[8];
            set => data[8] = (byte)value;
        }

        // byte 9, range 0 - 255
        public int CalCount
        {
            get => data[9];
            set => data[9] = (byte)value;
        }

        // byte 10 - 11, range 0 - 65535
        public int TagId
        {
            // Values above 65535 lose their upper bits in the setter.
            get => (data[11] << 8) + data[10];
            set
            {
                data[11] = (byte)(value >> 8);
                data[10] = (byte)value;
            }
        }

        public Parameters()
        {
            data = new byte[FullLength];
            // The header is written only here, since its property has no setter.
            data[0] = 114;

            UnlockFlag = true;
            TempFlag = false;
            VoltFlag = false;
            OnFlag = true;
            Initial = 30;
            HibTime = 0.0;
            RunPeriod = 3.0;
            CalInterval = 240;
            CalCount = 0;
            TagId = 9580;
        }

        public byte[] GetBytes()
        {
            // Each data byte expands to eight output bytes, most significant bit first, with 240
            // for a set bit and 254 for a clear one. Length must not exceed FullLength, because
            // only that many data bytes exist.
            byte[] bytes = new byte[Length * 8];

            for (int i = 0; i < Length; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    bytes[8 * i + j] = GetBit(i, 7 - j) ? (byte)240 : (byte)254;
                }
            }

            return bytes;
        }

        /// <summary>
        /// shift counts from bit 0, the least significant, up to bit 7.
        /// </summary>
        private bool GetBit(int offset, int shift)
        {
            int val = data[offset];
            val &= 1 << shift;

            return val != 0;
        }

        private void SetBit(int offset, int shift, bool value)
        {
            int val = data[offset];

            if (value)
            {
                val |= 1 << shift;
            }
            else
            {
                val &= ~(1 << shift);
            }

            data[offset] = (byte)val;
        }
    }

}
