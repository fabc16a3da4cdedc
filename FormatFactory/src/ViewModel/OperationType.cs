/*
 * Lists the document operations and the two file types, Doc and PDF, that they convert between.
 */
namespace FormatFactory.ViewModel
{
    /// <summary>
    /// PDF操作类型
    /// </summary>
    public enum OperationType
    {
        ToDoc,
        ToPDF,
        Encrypt,
        Decrypt,
        Compress,
        Merge,
        Split
    }
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileType
    {
        Doc,
        PDF
    }
}
