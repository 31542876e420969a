// Stand-in for the KoganeUnityLib Unity library: the scripts import its namespace but use nothing from it.
namespace KoganeUnityLib
{
}
