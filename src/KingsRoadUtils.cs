// Chegg, CheggArm and CheggSpore import this namespace but take nothing from it.
namespace KingsRoadUtils
{
}
