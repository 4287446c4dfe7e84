/*
 * Holds one texture's source path and wrap mode. When written, it exports the image and records it
 * in a binary stream. Write calls Export with a three-digit prefix taken from the index. Export
 * checks the source as a PNG through CheckValidTexture, copies it into the sample folder and adds
 * that copy's path to the caller's list. It then writes a copy with its 8-byte signature replaced
 * into the export folder. A failed check is logged through Log.OutPutError and then thrown, except
 * for an unsupported bit depth or color type, which is only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalvaTia.OBRENIA
{
    public enum EHEOTextureWrapMode
    {
        Repeat = 0,
        Clamp,
    }

    public class CHEOTexture : System.ICloneable
    {
        internal string m_TexPath { get; private set; } = "";
        internal EHEOTextureWrapMode m_WrapMode { get; private set; }

        public CHEOTexture(string TexPath, EHEOTextureWrapMode wrapMode)
        {
            m_TexPath = TexPath;
            m_WrapMode = wrapMode;
        }

        /// <summary>
        /// Gives a new object with the same path and wrap mode; CHEOTextureList stores such copies
        /// rather than the material's own instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Record layout: the exported file name as chars, a '\0' terminator, the wrap mode as a
        /// 4-byte int, then four zero padding bytes. For Index 7 and a source Foo.png the name is
        /// 007.png. An empty source path writes only the terminator, wrap mode and padding.
        /// </summary>
        public void Write(BinaryWriter writer, int Index, string exportFolderName, string textureSampleFolderName, List<string> SampleTextureFileNameList)
        {
            string exportTextureName = Export(string.Format("{0:D3}", Index), exportFolderName, textureSampleFolderName, SampleTextureFileNameList);
            writer.Write(exportTextureName.ToCharArray());
            writer.Write('\0');   // NULL文字(データ終端のため、明確化する)
            writer.Write((int)m_WrapMode);
            writer.Write((byte)0);    // アライメント
            writer.Write((byte)0);    // アライメント
            writer.Write((byte)0);    // アライメント
            writer.Write((byte)0);    // アライメント
        }

        // tex と tex_sample へ書き出し、出力ファイル名を返す
        internal string Export(string prefix, string exportFolderName, string textureSampleFolderName, List<string> SampleTextureFileNameList)
        {
            // An empty m_TexPath skips all file work and returns an empty name.
            string exportTextureName = "";
            if(m_TexPath != "")
            {
                // Export names keep only the prefix and extension, while sample names keep the
                // original file name: prefix 007 and dir/Foo.png give 007.png and 007_Foo.png.
                exportTextureName = prefix + System.IO.Path.GetExtension(m_TexPath);
                string textureSampleName = prefix + "_" + System.IO.Path.GetFileName(m_TexPath);

                // PNGファイルパスの取得
                string textureSamplePath = System.IO.Path.GetFullPath(m_TexPath);
                string textureSampleDestPath = System.IO.Path.Combine(textureSampleFolderName, textureSampleName);

                // The extension check ignores case, so .PNG passes. Any other extension is logged
                // as HEL_ERROR_TEXTURE_INVALID_TYPE and thrown before any file is copied.
                if (!string.Equals(Path.GetExtension(m_TexPath), ".png", StringComparison.OrdinalIgnoreCase))
                {
                    Debug.Log.OutPutError(Common.HELResult.HEL_ERROR_TEXTURE_INVALID_TYPE, textureSamplePath, "", "[Invalid Texture Type Error]: " + textureSamplePath + ", Only png textures are available.");
                    throw new Exception("[Invalid Texture Type Error]: " + textureSamplePath + ", Only png textures are available.");
                }

                // Runs on the source before the copy, so a header that fails a check throws with
                // no file copied.
                CheckValidTexture(textureSamplePath);

                // Overwrites any sample file with the same name. Its path is added to the caller's
                // list only after the copy returns.
                System.IO.File.Copy(textureSamplePath, textureSampleDestPath, true);
                SampleTextureFileNameList.Add(textureSampleDestPath);

                // The bytes are read back from the sample copy and changed only in memory, so the
                // sample file keeps its PNG signature.
                byte[] pngBytes = System.IO.File.ReadAllBytes(textureSampleDestPath);

                // PNG書き込み
                // 最初の8バイトは識別子なので、HEOデータに変更する
                if (pngBytes.Length >= 8
                   && pngBytes[0] == 0x89 && pngBytes[1] == 'P' && pngBytes[2] == 'N' && pngBytes[3] == 'G' /* MagicCode 0x89 + PNG */
                   && pngBytes[4] == 0x0D && pngBytes[5] == 0x0A && pngBytes[6] == 0x1A && pngBytes[7] == 0x0A) /* DOSLineEnd + MS-DOSEOF + Unix-LF */
                {
                    // Only the first 8 bytes change. The rest, from the IHDR chunk on, is written
                    // unchanged to the export folder under exportTextureName, replacing any
                    // existing file.
                    pngBytes[0] = (byte)'H'; // MagicCode 0x48 +
                    pngBytes[1] = (byte)'E'; //              HET
                    pngBytes[2] = (byte)'T'; //
                    pngBytes[3] = 0x00;      // DOSLineEnd
                    pngBytes[4] = 0x00;      // MS-DOS EOF
                    pngBytes[5] = 0x00;      // Unix-LF
                    pngBytes[6] = 0x00;      //  空白を使用する
                    pngBytes[7] = 0x00;

                    System.IO.File.WriteAllBytes(Path.Combine(exportFolderName, exportTextureName), pngBytes);
                }
                else
                {
                    // PNGでない場合(起こり得ないとは思うが)。Copyだけする
                    string additionalTextureSamplePath = Path.Combine(exportFolderName, exportTextureName);
                    System.IO.File.Copy(textureSampleDestPath, additionalTextureSamplePath, true);
                }
            }
            return exportTextureName;
        }

        /// <summary>
        /// Checks the header in order and stops at the first failure, logging and then throwing.
        /// The length check comes first, so the later checks can index bytes 8 to 25.
        /// </summary>
        private void CheckValidTexture(string SrcFilePath)
        {
            // The 33-byte minimum is the 8-byte signature, the first chunk's 4-byte length and
            // 4-byte type, its 13 data bytes and a 4-byte CRC. A shorter file is logged and thrown
            // as HEL_ERROR_TEXTURE_LENGTH_SHORT.
            byte[] pngBytes = System.IO.File.ReadAllBytes(SrcFilePath);

            // ヘッダーのみに満たないPNGファイルの場合
            if( pngBytes.Length < 8 + 8 + 13 + 4){
                Debug.Log.OutPutError(Common.HELResult.HEL_ERROR_TEXTURE_LENGTH_SHORT, SrcFilePath, "", "[Invalid Texture Length Error]: " + SrcFilePath + ", Texture length is very short.");
                throw new Exception("[Invalid Texture Length Error]: " + SrcFilePath + ", Texture length is very short.");
            }

            // 最初の8バイトは識別子
            if (!(pngBytes[0] == 0x89 && pngBytes[1] == 'P' && pngBytes[2] == 'N' && pngBytes[3] == 'G' /* MagicCode 0x89 + PNG */
                && pngBytes[4] == 0x0D && pngBytes[5] == 0x0A && pngBytes[6] == 0x1A && pngBytes[7] == 0x0A))
            {
                Debug.Log.OutPutError(Common.HELResult.HEL_ERROR_TEXTURE_INVALID_TYPE, SrcFilePath, "", "[Invalid Texture Type Error]: " + SrcFilePath + ", Only png textures are available.");
                throw new Exception("[Invalid Texture Type Error]: " + SrcFilePath + ", Only png textures are available.");
            }

            // データ長(IHDRブロックの長さは13固定)
            if (pngBytes[8] != 0 || pngBytes[9] != 0 || pngBytes[10] != 0 || pngBytes[11] != 13)
            {
                // The chunk length is big-endian, so bytes 8 to 11 must read 0, 0, 0, 13.
                Debug.Log.OutPutError(Common.HELResult.HEL_ERROR_TEXTURE_INVALID_IHDR_ChunkSize, SrcFilePath, "", "[Invalid IHDR ChunkSize Error]: " + SrcFilePath + ", IHDR ChunkSize must be 13 bytes.");
                throw new Exception("[Invalid IHDR ChunkSize Error]: " + SrcFilePath + ", IHDR ChunkSize must be 13 bytes.");
            }

            // チャンクの名前
            if( !(pngBytes[12] == 'I' && pngBytes[13] == 'H' && pngBytes[14] == 'D' && pngBytes[15] == 'R') )
            {
                // The first chunk must be named IHDR in bytes 12 to 15.
                Debug.Log.OutPutError(Common.HELResult.HEL_ERROR_TEXTURE_NOT_EXIST_IHDR, SrcFilePath, "", "[Invalid Texture Error]: " + SrcFilePath + ", Texture does't have IHDR.");
                throw new Exception("[Invalid Texture Error]: " + SrcFilePath + ", Texture does't have IHDR.");
            }

            // ビット深度
            int BitDepth = pngBytes[24];
            // IHDR data starts at byte 16 with a 4-byte width and a 4-byte height, so bit depth is
            // byte 24 and color type is byte 25.
            int ColorType = pngBytes[25];
            // Only 8-bit RGB (type 2) or RGBA (type 6) passes. A 16-bit or palette image is logged
            // as HEL_ERROR_TEXTURE_INVALID_BIT_DEPTH with both values in param, and the export
            // still goes on.
            if (!(BitDepth == 8 && (ColorType == 2 || ColorType == 6)))
            {
                Debug.Log.OutPutError(Common.HELResult.HEL_ERROR_TEXTURE_INVALID_BIT_DEPTH, SrcFilePath, "BitDepth: " + BitDepth + " / ColorType: " + ColorType, "[Invalid Bit Depth Error]: " + SrcFilePath + ", Texture bit depth must be 24 bit or 32 bit.");
                // Only Debug Log.
            }
        }
    }
}
