using System.Collections.Generic;

namespace ZalvaTia.Common
{
    /// <summary>
    /// HEL_ExportOBRENIA の結果を格納する構造体
    /// </summary>
    public struct HELExportResult
    {
        /// <summary>
        /// 成功したか否か
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 致命的なエラーのリスト
        /// </summary>
        public List<HELStatus> ErrorList { get; set; }

        /// <summary>
        /// 警告のリスト
        /// </summary>
        public List<HELStatus> WarnList { get; set; }

        /// <summary>
        /// ログのリスト
        /// </summary>
        public List<HELStatus> LogList { get; set; }
    }
}
