/*
 * Stand-in for the licence verifier, whose real code and key can't be had. It refuses every
 * licence file, so copying stays locked.
 */
namespace Rtwsprnk
{
    public class Vfndpoz
    {
        public bool Vrfgntfx(string licenseFileName)
        {
            return false;
        }
    }
}
