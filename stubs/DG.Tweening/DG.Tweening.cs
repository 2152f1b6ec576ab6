// Stand-in for DG.Tweening (DOTween): SK_LaunchUnit_RI imports the namespace but calls none of its members.
namespace DG.Tweening
{
}
