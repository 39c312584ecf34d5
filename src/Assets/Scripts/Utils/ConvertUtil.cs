namespace SYNEVAN
{
    /// <summary>
    /// SYNEVAN.ConvertUtil: 同全局的 ConvertUtil
    /// </summary>
    public class ConvertUtil : global::ConvertUtil
    {
    }
}
