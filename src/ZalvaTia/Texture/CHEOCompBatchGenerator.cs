/*
 * Builds one texture-compression batch for the sample textures, the lightmaps, and each reflection
 * probe's cube images. A platform-chosen ITexCompBatch receives one MakeCommandList call per
 * group, each given TexInfo read from the same files in the same order. ExportBatchFile writes the
 * batch only after every group has been queued.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalvaTia.OBRENIA;
using ZalvaTia.Interface;

namespace ZalvaTia.Texture
{
    /// <summary>
    /// テクスチャ圧縮用のバッチ (ETC2/ASTC) を作る
    /// </summary>
    public class CHEOCompBatchGenerator
    {
        // 出力フォルダ (モデルのフォルダからの相対パス)
        private const string ETC2DirName = "texetc2/";
        private const string ASTCDirName = "texastc/";

        /// <summary>
        /// Registering the code-pages provider in the static constructor, before any use, makes
        /// code page 932 available to Encoding, which .NET lacks by default.
        /// </summary>
        static CHEOCompBatchGenerator()
        {
            // Windows のバッチは Shift-JIS (932) で書く
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public static void GenerateBatchFile(CHEONodeList obreniaNodeList, string fileName, List<string> SampleTextureFileNameList, List<string> SampleLightmapFileNameList)
        {
            ITexCompBatch batch = OperatingSystem.IsWindows() ? new CWinTexCompBatch() : new CLinuxTexCompBatch();

            // テクスチャ (連番)
            batch.MakeCommandList(SampleTextureFileNameList, GetTexInfoList(SampleTextureFileNameList), ETC2DirName, ASTCDirName, false, true);

            // LightMap (ファイル名)
            batch.MakeCommandList(SampleLightmapFileNameList, GetTexInfoList(SampleLightmapFileNameList), ETC2DirName, ASTCDirName, true, false);

            // ReflectionProbe のキューブマップ (ファイル名、ReflectionProbe ごとのフォルダ)
            var modelDir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            // Cube images come from tex_reflection_cube/<index> beside the model file, sorted by
            // name; probe 0's output goes to texetc2/reflection_cube/0/ and
            // texastc/reflection_cube/0/.
            for (int index = 0; index < obreniaNodeList.GetReflectionProbeNum(); index++)
            {
                var cubeFileNameList = Directory.GetFiles(Path.Combine(modelDir, "tex_reflection_cube", index.ToString())).OrderBy(name => name).ToList();
                // The batch gets paths relative to the model folder, while TexInfo opens the full
                // paths; both lists share one order.
                batch.MakeCommandList(cubeFileNameList.Select(name => Path.GetRelativePath(modelDir, name)).ToList(), GetTexInfoList(cubeFileNameList),
                                      ETC2DirName + "reflection_cube/" + index + "/", ASTCDirName + "reflection_cube/" + index + "/", true, true);
            }

            batch.ExportBatchFile(fileName);
        }

        /// <summary>
        /// Opens each file and reads its header in list order, so the result lines up index for
        /// index with the names; a missing file throws.
        /// </summary>
        private static List<TexInfo> GetTexInfoList(List<string> FileNameList)
        {
            return FileNameList.Select(name => new TexInfo(name)).ToList();
        }
    }
}
