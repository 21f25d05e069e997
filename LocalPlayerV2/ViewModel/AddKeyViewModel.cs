namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 添加开关键
    /// </summary>
    public class AddKeyViewModel
    {
    }
}
