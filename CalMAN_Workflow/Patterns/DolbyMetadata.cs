using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CalAppPlatform
{
    /// <summary>
    /// How a Dolby Vision sink maps the tunneled signal; the run mode of a level 255 block.
    /// </summary>
    public enum DV_Mapping_Mode : byte
    {
        LittleEndianShift,
        ClipLow,
        ClipHigh,
        ActiveMapping
    }

    /// <summary>
    /// The static Dolby Vision metadata: the signal's encoding and the source display.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DV_MetadataBase
    {
        /// <summary>0: PQ.</summary>
        public byte signal_eotf;
        public byte signal_bit_depth;
        /// <summary>0: 4:4:4, 1: 4:2:2.</summary>
        public byte signal_chroma_format;
        public byte signal_full_range_flag;
        /// <summary>12-bit PQ codes of the source display's black and white.</summary>
        public ushort source_min_PQ;
        public ushort source_max_PQ;
        /// <summary>Inches.</summary>
        public ushort source_diagonal;
    }

    /// <summary>
    /// Edits static metadata in nits rather than PQ codes.
    /// </summary>
    public class DolbyMetadataSimpleWrapper
    {
        private DV_MetadataBase md;

        public DolbyMetadataSimpleWrapper(DV_MetadataBase md)
        {
            this.md = md;
        }

        public DV_MetadataBase PrivateMD
        {
            get { return md; }
        }

        public ushort source_min_PQ
        {
            get { return md.source_min_PQ; }
        }

        public ushort source_max_PQ
        {
            get { return md.source_max_PQ; }
        }

        public double source_min_PQ_Nits
        {
            get { return ToNits(md.source_min_PQ); }
            set { md.source_min_PQ = ToPQ(value); }
        }

        public double source_max_PQ_Nits
        {
            get { return ToNits(md.source_max_PQ); }
            set { md.source_max_PQ = ToPQ(value); }
        }

        public ushort source_diagonal
        {
            get { return md.source_diagonal; }
            set { md.source_diagonal = value; }
        }

        private const double M1 = 2610.0 / 16384, M2 = 2523.0 / 32, C1 = 3424.0 / 4096, C2 = 2413.0 / 128, C3 = 2392.0 / 128;

        /// <summary>The 12-bit SMPTE ST 2084 (PQ) code of a luminance.</summary>
        private static ushort ToPQ(double nits)
        {
            double l = Math.Pow(Math.Max(0, Math.Min(1, nits / 10000)), M1);
            return (ushort)Math.Round(Math.Pow((C1 + C2 * l) / (1 + C3 * l), M2) * 4095);
        }

        private static double ToNits(ushort pq)
        {
            double n = Math.Pow(pq / 4095.0, 1 / M2);
            return 10000 * Math.Pow(Math.Max(0, n - C1) / (C2 - C3 * n), 1 / M1);
        }
    }

    /// <summary>
    /// A metadata extension block.
    /// </summary>
    public abstract class DV_MetadataExt
    {
        public abstract byte Level { get; }

        internal abstract byte[] Payload();
    }

    /// <summary>
    /// Level 1: the frame's minimum, maximum and average luminance as 12-bit PQ codes.
    /// </summary>
    public class DV_Metadata_Ext_level_1 : DV_MetadataExt
    {
        public ushort min_PQ { get; set; }
        public ushort max_PQ { get; set; }
        public ushort avg_PQ { get; set; }

        public override byte Level
        {
            get { return 1; }
        }

        internal override byte[] Payload()
        {
            return new[] { (byte)(min_PQ >> 8), (byte)min_PQ, (byte)(max_PQ >> 8), (byte)max_PQ, (byte)(avg_PQ >> 8), (byte)avg_PQ };
        }
    }

    /// <summary>
    /// Level 255: the run mode of the sink's mapping.
    /// </summary>
    public class DV_Metadata_Ext_level_255 : DV_MetadataExt
    {
        public byte RunMode { get; set; }

        public override byte Level
        {
            get { return 255; }
        }

        internal override byte[] Payload()
        {
            return new[] { RunMode };
        }
    }

    /// <summary>
    /// A frame's metadata: the static part and its extension blocks.
    /// </summary>
    public class DV_MD_FullMetadata
    {
        private readonly List<DV_MetadataExt> blocks = new List<DV_MetadataExt>();

        public DV_MetadataBase baseMD;

        /// <summary>
        /// The static metadata of the pattern window's signal, as laid out in memory: PQ, 12-bit
        /// full-range 4:2:2, with no source display set.
        /// </summary>
        public static byte[] GetKnownMDBytes
        {
            get { return new byte[] { 0, 12, 1, 1, 0, 0, 0, 0, 0, 0 }; }
        }

        public void AddMD(DV_MetadataExt block)
        {
            blocks.Add(block);
        }

        /// <summary>
        /// The metadata as sent, big-endian: the static fields, the block count, then each
        /// block's payload length, level and payload.
        /// </summary>
        public byte[] GetBytes()
        {
            var bytes = new List<byte> { baseMD.signal_eotf, baseMD.signal_bit_depth, baseMD.signal_chroma_format, baseMD.signal_full_range_flag };
            foreach (ushort value in new[] { baseMD.source_min_PQ, baseMD.source_max_PQ, baseMD.source_diagonal })
            {
                bytes.Add((byte)(value >> 8));
                bytes.Add((byte)value);
            }
            bytes.Add((byte)blocks.Count);
            foreach (DV_MetadataExt block in blocks)
            {
                byte[] payload = block.Payload();
                bytes.Add((byte)payload.Length);
                bytes.Add(block.Level);
                bytes.AddRange(payload);
            }
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// Carries metadata inside a tunneled 12-bit 4:2:2 frame.
    /// </summary>
    public static class DolbyAddMetadata
    {
        /// <summary>
        /// Writes a packet (16-bit length, the metadata, CRC-32 of both; big-endian) bit by bit,
        /// most significant first, into the lowest bit of the frame's chroma samples from the top
        /// left. The frame is Cb Y Cr Y per pixel pair, 16-bit little-endian words.
        /// </summary>
        public static void MuxMetadata(DV_MD_FullMetadata md, ushort width, ushort height, byte[] yuv422_12)
        {
            byte[] body = md.GetBytes();
            var packet = new List<byte> { (byte)(body.Length >> 8), (byte)body.Length };
            packet.AddRange(body);
            uint crc = Crc32(packet);
            packet.AddRange(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            if (packet.Count * 8 > width / 2 * 2 * height)
                throw new ArgumentException("The frame is too small for its metadata");
            for (int bit = 0; bit < packet.Count * 8; bit++)
            {
                int index = bit / 2 * 8 + bit % 2 * 4;
                int value = (packet[bit / 8] >> (7 - bit % 8)) & 1;
                yuv422_12[index] = (byte)((yuv422_12[index] & 0xFE) | value);
            }
        }

        private static uint Crc32(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }

    public static partial class AppUtility
    {
        /// <summary>
        /// A structure read from its in-memory byte layout.
        /// </summary>
        public static T GetObjectFromBytes<T>(byte[] bytes) where T : struct
        {
            if (bytes.Length < Marshal.SizeOf(typeof(T)))
                throw new ArgumentException("Too few bytes for " + typeof(T).Name);
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
