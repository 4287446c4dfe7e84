/*
 * Exports a game object to one binary file and returns the outcome together with the collected log
 * entries. Export initialises the log, runs DoExport, and copies out the errors, warnings and
 * messages. DoExport creates the output and texture folders and builds the node, mesh, material,
 * bone, texture and lightmap lists, each from earlier lists. It then writes a header, textures,
 * reflection probes, lightmaps, a flag block, nodes, meshes, materials and bones, in that order.
 * After closing the file it generates the texture compression scripts and logs polygon counts; an
 * exception instead ends the export with false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZalvaTia.Common;
using ZalvaTia.Debug;
using ZalvaTia.OBRENIA;
using ZalvaTia.OBRENIAComponent;
using ZalvaTia.Interface;
using ZalvaTia.Texture;

namespace ZalvaTia
{
    public class CZalvaTia
    {
        public static async System.Threading.Tasks.Task<HELExportResult> Export(CHEOGameObject target, string fileName)
        {
            // Log.Init comes before DoExport and ExtractLog after it, so the extracted lists are
            // read once everything DoExport logged is in place.
            Log.Init();

            HELExportResult result = new HELExportResult();
            // Success is false when target is null or an exception was caught; the three log lists
            // are filled in either case.
            result.Success = await DoExport(target, fileName);

            var errorList = new List<HELStatus>();
            var warnList = new List<HELStatus>();
            var logList = new List<HELStatus>();
            Log.ExtractLog(ref errorList, ref warnList, ref logList);
            result.ErrorList = errorList;
            result.WarnList = warnList;
            result.LogList = logList;

            return result;
        }

        private static async System.Threading.Tasks.Task<bool> DoExport(CHEOGameObject target, string fileName)
        {
            // GetFullPath resolves a relative name first, so a bare "model.bin" yields the current
            // directory rather than an empty string.
            var directoryName = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // FileMode.Create truncates an existing file. No using block wraps the writer, so each
            // exit path closes it explicitly.
            var writer = new BinaryWriter(new FileStream(fileName, FileMode.Create));
            try
            {
                if (target == null)
                {
                    Log.OutPutError(HELResult.HEL_ERROR_NullPointerException, "obreniaGameObject", "", "[ZalvaTia Error] NullPointerException: obreniaGameObject");
                    writer.Close();
                    return false;
                }

                // The three texture folders are placed next to the output file; CreateDirectory
                // does nothing for a folder that already exists.
                var obreniaTexDir = Path.Combine(Path.GetDirectoryName(fileName), "tex");
                var obreniaTexSampleDir = Path.Combine(Path.GetDirectoryName(fileName), "tex_sample");
                var obreniaReflectionCubeTexDir = Path.Combine(Path.GetDirectoryName(fileName), "tex_reflection_cube");
                Directory.CreateDirectory(obreniaTexDir);
                Directory.CreateDirectory(obreniaTexSampleDir);
                Directory.CreateDirectory(obreniaReflectionCubeTexDir);

                // extract from gameObject
                IHEOInfoComponent obreniaInfo = target.GetOBRENIAComponent<IHEOInfoComponent>();
                IHEOAnimatorComponent obreniaAnimator = target.GetOBRENIAComponent<IHEOAnimatorComponent>();

                // Construction order matters: meshes and materials read the node list, the bone
                // table also takes the animator component, and textures are gathered from the
                // materials.
                CHEONodeList obreniaNodeList = new CHEONodeList(target);
                CHEOMeshList obreniaMeshList = new CHEOMeshList(obreniaNodeList);
                CHEOMaterialList obreniaMaterialList = new CHEOMaterialList(obreniaNodeList);
                CHEOBoneTable obreniaBoneTable = new CHEOBoneTable(obreniaNodeList, obreniaAnimator);
                CHEOTextureList obreniaTextureList = new CHEOTextureList(obreniaMaterialList);
                CHEOLightmapList obreniaLightmapList = new CHEOLightmapList(obreniaNodeList, target.GetOBRENIAComponent<IHEOLightmapComponent>());

                // Both lists start empty and are filled by the texture and lightmap writers. Their
                // counts later set the compression flag and are passed to the batch generator.
                List<String> SampleTextureFileNameList = new List<string>();
                List<String> SampleLightmapFileNameList = new List<string>();

                //ヘッダ作成
                writer.Write("OBRENIA".ToCharArray());
                // With BinaryWriter's default UTF-8 encoding, the seven ASCII tag characters and
                // '\0' take one byte each. That gives an 8-byte tag before two 4-byte
                // little-endian ints.
                writer.Write('\0');
                writer.Write(40);
                writer.Write(0);

                // テクスチャ出力
                obreniaTextureList.Write(writer, obreniaTexDir, obreniaTexSampleDir, SampleTextureFileNameList);
                // ReflectionProbeのテクスチャ出力
                obreniaNodeList.WriteReflectionProbe(writer, obreniaReflectionCubeTexDir);
                // LightMap数出力
                obreniaLightmapList.Write(writer, obreniaTexDir, obreniaTexSampleDir, SampleLightmapFileNameList);

                // True if any of the three sources produced files needing compression; e.g. one
                // reflection probe and no textures still gives true, written as 0.
                bool isCompressTex = SampleTextureFileNameList.Count > 0
                                     || obreniaNodeList.GetReflectionProbeNum() > 0
                                     || SampleLightmapFileNameList.Count > 0;

                writer.Write(isCompressTex ? 0 : 1); // 【端末用ファイル有無】 0=テクスチャ圧縮ファイルあり,1=テクスチャ圧縮ファイルなし
                // Twelve zero ints follow the flag, so this block is 13 ints (52 bytes) ahead of
                // the node table.
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用
                writer.Write(0); // iTouchがテクスチャの処理に使用

                // ノードテーブルの書き込み
                obreniaNodeList.Write(writer, obreniaMeshList, obreniaLightmapList);
                // 形状情報の書き込み
                await obreniaMeshList.Write(writer, obreniaNodeList, obreniaMaterialList, obreniaLightmapList, obreniaInfo, obreniaAnimator);
                // マテリアルの書き込み
                obreniaMaterialList.Write(writer, obreniaTextureList);

                // ボーンテーブルの書き込み
                obreniaBoneTable.Write(writer);

                // The binary is closed and complete before the batch files are generated and
                // polygons are counted.
                writer.Close();

                // This must follow the texture and lightmap writes, which filled the sample name
                // lists it turns into scripts.
                CHEOCompBatchGenerator.GenerateBatchFile(obreniaNodeList, fileName, SampleTextureFileNameList, SampleLightmapFileNameList);

                // Zero polygons still ends in success; only a warning is logged.
                if (obreniaMeshList.CalcNumofPolygon() == 0)
                {
                    Log.OutPutWarn(HELResult.HEL_WARNING_MESH_NO_POLYGON, "",
                                   "", "正常終了しましたが出力オブジェクトがありません。\r\nご確認ください");
                }

                Log.OutPut(HELResult.HEL_SUCCESS, "NumofPolygon", obreniaMeshList.CalcNumofPolygon().ToString(),
                           "NumofPolygon " + obreniaMeshList.CalcNumofPolygon());
                Log.OutPut(HELResult.HEL_SUCCESS, "NumofDrawPolygon",
                           obreniaNodeList.CalcNumofDrawPolygon(obreniaMeshList).ToString(),
                           "NumofDrawPolygon " + obreniaNodeList.CalcNumofDrawPolygon(obreniaMeshList));


            }
            catch (Exception err)
            {
                // An exception from the folder creation inside try onward is logged with its
                // message and stack trace, and returns false. Failures creating the output folder
                // or opening the file happen before try and reach the caller instead.
                Log.OutPutError(HELResult.HEL_ERROR_STACKTRACE, "", err.Message, err.StackTrace);
                writer.Close();
                return false;
            }

            // Reached only when the try block completes; the null-target and exception paths have
            // already returned false.
            Log.OutPut(HELResult.HEL_SUCCESS, "Exported", "Exported", "Exported");
            return true;
        }
    }
};
