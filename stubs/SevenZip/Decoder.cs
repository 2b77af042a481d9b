// Stand-in for the LZMA SDK's decoder, which no registry here serves: SharpCompress's LZMA decoder
// has the same SetDecoderProperties and Code members.
namespace SevenZip.Compression.LZMA
{
    public class Decoder : SharpCompress.Compressors.LZMA.Decoder
    {
    }
}
