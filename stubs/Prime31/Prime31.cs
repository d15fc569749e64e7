// Stand-in for the Prime31 plug-in namespace that HopAnalog2D and Hop2D1 import; they call none
// of it.
namespace Prime31
{
}
