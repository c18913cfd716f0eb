// Stand-in for the TorlaVex SDK's LimitedRensonEnum: why a members-only prompt is shown.
namespace TorlaVex.Tool.Enums
{
    public enum LimitedRensonEnum
    {
        LimitCopy,
        CtrlC,
    }
}
