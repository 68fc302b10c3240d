/*
 * Interfaces for reporting coding progress and for setting or writing coder properties, either as
 * ID and value pairs or as raw bytes.
 */
using System;
using System.IO;

namespace AlleTo.Utils.Compression.SevenZip
{
    public interface ICodeProgress
    {
        /// <summary>
        /// Both sizes are 64-bit counts, so totals past 2 GB still fit.
        /// </summary>
        void SetProgress(Int64 inSize, Int64 outSize);
    }

    public interface ISetCoderProperties
    {
        /// <summary>
        /// The two arrays pair up by index: propIDs[i] names the property whose value is
        /// properties[i].
        /// </summary>
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    }

    public interface ISetDecoderProperties
    {
        void SetDecoderProperties(Byte[] properties);
    }

    public interface IWriteCoderProperties
    {
        void WriteCoderProperties(Stream outStream);
    }
}
