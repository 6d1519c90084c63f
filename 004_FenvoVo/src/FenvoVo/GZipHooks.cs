/*
 * A Serilog file lifecycle hook that gzip-compresses each log file as it is written.
 */
using Serilog.Sinks.File;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace FenvoVo;

public class GZipHooks : FileLifecycleHooks
{
	private const int DefaultGZipBufferSize = 65536;
	private readonly int _bufferSize;
	private readonly CompressionLevel _compressionLevel;

	public GZipHooks(CompressionLevel compressionLevel = CompressionLevel.Fastest, int bufferSize = 65536)
	{
		_compressionLevel = compressionLevel;
		_bufferSize = bufferSize;
	}

	public override Stream OnFileOpened(Stream underlyingStream, Encoding encoding)
	{
		// Writes pass through the buffer, then compression, then the file; disposing the returned
		// stream closes the file stream too.
		return new BufferedStream(new GZipStream(underlyingStream, _compressionLevel), _bufferSize);
	}
}
