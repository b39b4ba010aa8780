/*
 * Shared enumerations for editing operations, the page a navigation returned from, how a blocked
 * number is matched, the theme, and memory-check kinds. No member has an explicit number, so each
 * takes its position from zero, and reordering changes any stored or compared value.
 */
namespace CallBlockApp
{
    /// <summary>
    /// 操作モード
    /// </summary>
    public enum OperationMode_t
    {
        OPMODE_ADD,
        OPMODE_EDIT,
        OPMODE_DELETE,
        OPMODE_DELETEMORE,
        OPMODE_UPDATECOMPLETE
    };
    
    /// <summary>
    /// 遷移元
    /// </summary>
    public enum ReturnFrom_t
    {
        RETURNFROM_EDIT,
        RETURNFROM_ADD,
        RETURNFROM_MAINPAGE,
        RETURNFROM_APPXAML,
        RETURNFROM_REMOVEMOREXAML,

        /// <summary>
        /// Declared last, so it has the value 5, after the five named origins.
        /// </summary>
        RETURNFROM_NONE
    }
    
    /// <summary>
    /// ブロック条件
    /// </summary>
    public enum CallBlockCriteria_t
    {
        EXACTLYSAME,
        STARTWITH,
        INCLUDE
    };
    
    /// <summary>
    /// テーマ
    /// </summary>
    public enum Theme
    {
        Light,
        Dark
    };
}

namespace MemoryDiagnostic
{
    /// <summary>
    /// メモリ系
    /// </summary>
    public enum TYPE_MEMORYCHECK
    {
        TYPE_INTERVAL_DC,
        TYPE_INTERVAL_XML,
        TYPE_PAGELOAD_DC,
        TYPE_PAGELOAD_XML
    };
  
}
