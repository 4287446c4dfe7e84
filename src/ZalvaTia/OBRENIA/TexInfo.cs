using System.IO;

namespace ZalvaTia.OBRENIA
{
    /// <summary>
    /// テクスチャ圧縮に使う画像の情報 (PNGヘッダーから読む)
    /// </summary>
    public class TexInfo
    {
        /// <summary>
        /// 圧縮できるか (PNGのみ)
        /// </summary>
        public bool isCompress { get; private set; } = false;

        /// <summary>
        /// アルファを持つか
        /// </summary>
        public bool Alpha { get; private set; } = false;

        public TexInfo(string FilePath)
        {
            // Holds the 8-byte PNG signature, the 8-byte length and type of the first chunk, and
            // the 13 IHDR data bytes, so the color type sits at offset 25 (8 + 8 + 9).
            byte[] header = new byte[8 + 8 + 13];
            using (var stream = File.OpenRead(FilePath))
            {
                if (stream.Read(header, 0, header.Length) < header.Length)
                {
                    // A file shorter than 29 bytes keeps both flags false, so it gets a skip line
                    // instead of a compress command.
                    return;
                }
            }

            // 識別子 0x89 + PNG + DOSLineEnd + MS-DOSEOF + Unix-LF と IHDR チャンク
            isCompress = header[0] == 0x89 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G'
                         && header[4] == 0x0D && header[5] == 0x0A && header[6] == 0x1A && header[7] == 0x0A
                         && header[12] == 'I' && header[13] == 'H' && header[14] == 'D' && header[15] == 'R';

            // カラータイプ 4 = グレースケール + アルファ, 6 = RGBA
            int ColorType = header[25];
            Alpha = isCompress && (ColorType == 4 || ColorType == 6);
        }
    }
}
