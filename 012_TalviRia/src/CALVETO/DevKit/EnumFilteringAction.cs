namespace CALVETO.DevKit
{
    /// <summary>
    /// フィルタリングに一致したときの動作
    /// </summary>
    public enum EnumFilteringAction
    {
        NO_ACTION,
    }
}
