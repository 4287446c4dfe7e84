/*
 * Builds compression commands from sample textures, texture info and ETC2/ASTC folder names, then
 * exports them to a batch file.
 */
using System.Collections.Generic;

namespace ZalvaTia.Interface
{
    interface ITexCompBatch
    {
        bool MakeCommandList(System.Collections.Generic.List<string> SampleTextureFileNameList, List<ZalvaTia.OBRENIA.TexInfo> texInfoList, string ETC2DirName, string ASTCDirName, bool UseFileName, bool UseInitCommand);
        bool ExportBatchFile(string path);
    }
}
