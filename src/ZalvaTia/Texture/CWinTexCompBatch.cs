/*
 * Builds two Windows batch scripts as text: one converts sample textures to ETC2 and the other to
 * ASTC. MakeCommandList changes the output directories to backslashes and can prepend folder
 * setup. It then walks the file list and texInfoList together by index, adding either a converter
 * command or an echo skip line to each script. The script strings live in fields and are only ever
 * appended to. ExportBatchFile ends the process by adding a pause line to each script and writing
 * them as *_etc2.bat and *_astc.bat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalvaTia.OBRENIA;
using ZalvaTia.Interface;

namespace ZalvaTia.Texture
{
    class CWinTexCompBatch : ITexCompBatch
    {
        /// <summary>
        /// Unlike the shell variant, no header line is ever written, so a script can start directly
        /// with md or a converter command.
        /// </summary>
        private string m_ETC2BatchCode = "";
        private string m_ASTCBatchCode = "";
        public bool MakeCommandList(List<string> SampleTextureFileNameList,
                                    List<TexInfo> texInfoList, string ETC2DirName,
                                    string ASTCDirName, bool UseFileName, bool UseInitCommand)
        {
            // Windows形式のフォルダに変換
            ETC2DirName = ETC2DirName.Replace(@"/", "\\");
            // No trailing separator is added. File names are appended directly, so directories
            // must already end in "\", e.g. "out\etc2\" + "005" + ".pvr".
            ASTCDirName = ASTCDirName.Replace(@"/", "\\");
            // 必要な初期バッチコードを作る
            if (UseInitCommand)
            {
                // With UseInitCommand off, neither md nor del is written to either script.
                AddInitialCommand(ref m_ETC2BatchCode, ETC2DirName);
                AddInitialCommand(ref m_ASTCBatchCode, ASTCDirName);
            }

            // 拡張子を変えてテクスチャの出力ファイル名を作る
            int index = 0;
            // texInfoList is read at the same position as each file name, so it must have at least
            // as many entries as SampleTextureFileNameList.
            foreach (var fileName in SampleTextureFileNameList)
            {
                var modFileName = ReBuildDirName(fileName);
                // An empty directory turns that format off completely, with neither a command nor
                // a skip line. Because && short-circuits, the writer is called only when the
                // directory is set.
                if (String.IsNullOrEmpty(ETC2DirName) == false &&
                    !AddBatchCodeETC2(modFileName, ETC2DirName, UseFileName, index, texInfoList[index]))
                {
                    AddSkip(ref m_ETC2BatchCode, modFileName); // 圧縮不要のものはスキップ
                }

                if (String.IsNullOrEmpty(ASTCDirName) == false &&
                    !AddBatchCodeASTC(modFileName, ASTCDirName, UseFileName, index, texInfoList[index]))
                {
                    AddSkip(ref m_ASTCBatchCode, modFileName); // 圧縮不要のものはスキップ
                }

                // index also supplies the zero-padded default output name, so the fourth file
                // becomes 003.pvr.
                index++;
            }

            return true;
        }

        /// <summary>
        /// Keeps the path from the last "tex_sample" onward, so "C:/work/out/tex_sample/a.png"
        /// becomes "tex_sample\a.png". A path without the marker only has its slashes converted.
        /// </summary>
        private string ReBuildDirName(string SrcDirName)
        {
            var dirName = SrcDirName.Replace(@"/", "\\");
            var postfixIndex = dirName.LastIndexOf("tex_sample");
            if(postfixIndex != -1)
            {
                dirName = dirName.Substring(postfixIndex);
            }
            return dirName;
        }

        public void AddInitialCommand(ref string BatchCode, string DirName)
        {
            // 出力フォルダを作成
            BatchCode += "md " + DirName + " \n";
            // Deletes earlier .pvr output in the directory. The ETC2 and ASTC directories each get
            // their own md and del.
            BatchCode += "del " + DirName + "*.pvr\n";
        }

        public void AddSkip(ref string BatchCode, string SampleTextureFileName)
        {
            BatchCode += "echo skip " + SampleTextureFileName +"\n";
        }

        public bool AddBatchCodeETC2(string SampleTextureFileName, string ETC2DirName, bool UseFileName, int ImageIndex, TexInfo texInfo)
        {

            // Returning false makes MakeCommandList write a skip line instead of a command.
            if (!texInfo.isCompress)
            {
                return false;
            }

            // With UseFileName, the base name is kept ("tex_sample\wood.png" gives "wood").
            // Otherwise the index is padded to three digits, so 7 gives "007".
            string OutFileName =
               (UseFileName) ? Path.GetFileNameWithoutExtension(SampleTextureFileName) : string.Format("{0:D3}", ImageIndex);
            string OutPutFileName = ETC2DirName + OutFileName + ".pvr";
            // ビルド用のコマンドに追加する
            m_ETC2BatchCode += "PVRTexToolCLI.exe -i \"" + SampleTextureFileName + "\" -o \"" + OutPutFileName + "\" -m 16"
                               + " -f "
                               + (texInfo.Alpha ? "ETC2_RGBA" : "ETC2_RGB")
                               + ",UBN,sRGB\n";

            return true;
        }
        public bool AddBatchCodeASTC(string SampleTextureFileName, string ASTCDirName, bool UseFileName, int ImageIndex, TexInfo texInfo)
        {

            if (!texInfo.isCompress)
            {
                return false;
            }

            string OutFileName =
               (UseFileName) ? Path.GetFileNameWithoutExtension(SampleTextureFileName) : string.Format("{0:D3}", ImageIndex);
            // Unlike ETC2, the format here is always ASTC 4x4, whatever texInfo.Alpha says.
            string OutPutFileName = ASTCDirName + OutFileName + ".pvr";
            // ビルド用のコマンドに追加する
            m_ASTCBatchCode += "PVRTexToolCLI.exe -i \"" + SampleTextureFileName + "\" -o \"" + OutPutFileName + "\" -m 16"
                               + " -f ASTC_4x4,UBN,sRGB\n";

            return true;
        }

        public bool ExportBatchFile(string path)
        {
            // pause is appended on every call, so exporting twice from one instance leaves two
            // pause lines in each script.
            m_ETC2BatchCode += "pause\n";
            // Output goes in path's parent folder under its base name plus a suffix, e.g.
            // out\model.bin gives out\model_etc2.bat. The text is encoded with code page 932
            // instead of UTF-8.
            File.WriteAllText(Directory.GetParent(path)?.ToString() + @"\" + Path.GetFileNameWithoutExtension(path) + "_etc2.bat", m_ETC2BatchCode, Encoding.GetEncoding(932));
            m_ASTCBatchCode += "pause\n";
            File.WriteAllText(Directory.GetParent(path)?.ToString() + @"\" + Path.GetFileNameWithoutExtension(path) + "_astc.bat", m_ASTCBatchCode, Encoding.GetEncoding(932));

            return true;
        }
    }
}
