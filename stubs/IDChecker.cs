// Stand-in for the maker's activation ID checker (SEFNOIdChecker), which cannot be had.
// An ID is valid when, without dashes, it has at least 16 characters of A-Z and 2-9 other than
// I and O; every valid ID carries the activation flag.
using System.Linq;

namespace SEFNOIdChecker
{
    public static class IDChecker
    {
        private const int ValidFlag = 1;
        private const int ActivationFlag = 2;

        public static int idValid(string id)
        {
            string plain = (id ?? string.Empty).Replace("-", string.Empty);
            bool valid = plain.Length >= 16 && plain.All(c => (c >= 'A' && c <= 'Z' && c != 'I' && c != 'O') || (c >= '2' && c <= '9'));
            return valid ? ValidFlag | ActivationFlag : 0;
        }

        public static int GetActivation()
        {
            return ActivationFlag;
        }
    }
}
