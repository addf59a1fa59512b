// Stand-in for UnionAssets.FLE.CEvent, the event object of Stan's Assets' common event system.
// The scripts only name it as the parameter type of unused handlers, so it carries nothing.
namespace UnionAssets.FLE
{
    public class CEvent
    {
    }
}
