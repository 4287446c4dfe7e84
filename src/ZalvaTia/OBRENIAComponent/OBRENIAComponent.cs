/*
 * Base interface that each component interface here extends: shared internal storage plus an
 * Initialize hook.
 */
namespace ZalvaTia.OBRENIAComponent
{
    public interface IHEOComponent
    {
        ZalvaTia.OBRENIA.CHEOInternalDataStorage InternalDataStorage { get; set; }

        /// <summary>
        /// コンポーネント初期化関数
        /// </summary>
        void Initialize();
    }
}
