/*
 * Result codes for export messages, grouped as debug, success, warnings and errors, and numbered
 * upward from HEL_NONE = 0.
 */
namespace ZalvaTia.Common
{
    /// <summary>
    /// エクスポート処理の最終結果、処理中にエラーやワーニングが出力した場合はこのEnumに格納する
    /// </summary>
    public enum HELResult
    {
        /// <summary>
        /// Every value after HEL_NONE is implicit, so inserting or reordering a member changes the
        /// number of each later one.
        /// </summary>
        HEL_NONE = 0,

        //Debug Message
        HEL_DEBUG,

        //Success
        HEL_SUCCESS,

        // Warning
        HEL_WARNING_UNKNOWN,
        HEL_WARNING_MESH_NO_POLYGON,
        HEL_WARNING_MESH_UNKNOWN_MATERIAL,

        // Error
        HEL_ERROR_UNKNOWN,
        HEL_ERROR_STACKTRACE,
        HEL_ERROR_NullPointerException,
        HEL_ERROR_HEM_EXIST_TABLE,
        HEL_ERROR_HEM_NULL_KEY,
        HEL_ERROR_TEXTURE_INVALID_TYPE,
        HEL_ERROR_TEXTURE_INVALID_BIT_DEPTH,
        HEL_ERROR_TEXTURE_INVALID_IHDR_ChunkSize,
        HEL_ERROR_TEXTURE_NOT_EXIST_IHDR,
        HEL_ERROR_TEXTURE_LENGTH_SHORT,
        HEL_ERROR_MESH_INVALID_NORMAL_COUNT,
        HEL_ERROR_MESH_INVALID_TANGENTL_COUNT,
        HEL_ERROR_MESH_INVALID_UV_COUNT,
        HEL_ERROR_MESH_INVALID_UV2_COUNT,
        HEL_ERROR_MESH_INVALID_COLOR_COUNT,
        HEL_ERROR_MESH_INVALID_BONEWEIGHT_COUNT,

    }
}
