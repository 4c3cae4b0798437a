namespace Mqtt.Models.BaseDataChidren.SolrifenDataChildren
{
    /// <summary>
    /// DP, IP and LS add no members to SolrifenPushedData; only the type differs.
    /// </summary>
    public class DP : SolrifenPushChildren.SolrifenPushedData
    {
    }

    public class IP : SolrifenPushChildren.SolrifenPushedData
    {
    }

    public class LS : SolrifenPushChildren.SolrifenPushedData
    {
    }
}
