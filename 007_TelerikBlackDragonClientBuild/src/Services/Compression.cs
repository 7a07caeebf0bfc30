/*
 * Maps a case-insensitive name to one of eight fixed compression settings, each pairing a
 * SharpCompress compression type with a Deflate level. The constructors are private, so the only
 * instances are the shared static ones, and callers reach them through GetCompression. Names that
 * are not in the table fall back to Deflate level 5.
 */
using System.Collections.Generic;
using SharpCompress.Common;
using SharpCompress.Compressors.Deflate;

namespace Telerik.BlackDragon.Client.Build.Services
{
    public class Compression
    {
        private static readonly Compression none = new Compression(CompressionType.None);
        private static readonly Compression deflateBestSpeed = new Compression(CompressionType.Deflate, CompressionLevel.BestSpeed);
        private static readonly Compression deflateLevel5 = new Compression(CompressionType.Deflate, CompressionLevel.Level5);
        private static readonly Compression deflateLevel7 = new Compression(CompressionType.Deflate, CompressionLevel.Level7);
        private static readonly Compression deflateBestCompression = new Compression(CompressionType.Deflate, CompressionLevel.BestCompression);
        private static readonly Compression lzma = new Compression(CompressionType.LZMA);
        private static readonly Compression pPMd = new Compression(CompressionType.PPMd);
        private static readonly Compression bZip2 = new Compression(CompressionType.BZip2);

        /// <summary>
        /// C# runs static initializers in textual order, so this map has to stay below the fields
        /// it references. If it were moved above them, it would store nulls. OrdinalIgnoreCase lets
        /// "lzma" or "LZMA" match the "Lzma" key.
        /// </summary>
        private static readonly Dictionary<string, Compression> compressionInfoMap = new Dictionary<string, Compression>(System.StringComparer.OrdinalIgnoreCase)
        {
            { "None", none },
            { "DeflateBestSpeed", deflateBestSpeed },
            { "DeflateLevel5", deflateLevel5 },
            { "DeflateLevel7", deflateLevel7 },
            { "DeflateBestCompression", deflateBestCompression },
            { "Lzma", lzma },
            { "PPMd", pPMd },
            { "BZip2", bZip2 }
        };

        /// <summary>
        /// Types other than Deflate keep CompressionLevel.None as their level.
        /// </summary>
        private Compression(CompressionType compressionType)
            : this(compressionType, CompressionLevel.None)
        {
        }

        private Compression(CompressionType compressionType, CompressionLevel deflateCompressionLevel)
        {
            this.CompressionType = compressionType;
            this.DeflateCompressionLevel = deflateCompressionLevel;
        }

        public CompressionType CompressionType { get; private set; }
        public CompressionLevel DeflateCompressionLevel { get; private set; }

        public static Compression GetCompression(string compressionKey)
        {
            // For example, "deflatebestspeed" returns the BestSpeed instance, while "Zip" or any
            // other unlisted key returns deflateLevel5.
            return compressionInfoMap.GetValueOrDefault(compressionKey, Compression.deflateLevel5);
        }
    }
}
