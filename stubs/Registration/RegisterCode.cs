// Stand-in for the vendor's register-code check, which is not part of this source. It refuses
// every code, so this copy stays a trial copy.
namespace Registration
{
    public static class RegisterCode
    {
        public static bool IsValid(string code)
        {
            return false;
        }
    }
}
