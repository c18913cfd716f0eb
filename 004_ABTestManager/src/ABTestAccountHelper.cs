/*
 * Holds, in static fields shared across the process, the role this user got in each A/B
 * experiment. Every field starts as defaultRole, and ABTestRelated.roleAssignments overwrites the
 * matching one once an experiment is evaluated.
 */
namespace ABTestManager
{
    public class ABTestAccountHelper
    {
        /// <summary>
        /// The fallback role. It equals the literal "a" that ABTestRelated returns when an
        /// experiment is closed, does not apply or fails to parse.
        /// </summary>
        public const string defaultRole = "a";

        private static string userRole = defaultRole;
        public static string UsetRole
        {
            get { return userRole; }
            set { userRole = value; }
        }
        private static string abUseCajWebApi = defaultRole;
        public static string ABUseCajWebApi
        {
            get { return abUseCajWebApi; }
            set { abUseCajWebApi = value; }
        }

        private static string abPriceTest = defaultRole;
        public static string ABPriceTest
        {
            get { return abPriceTest; }
            set { abPriceTest = value; }
        }

        private static string ab20240604PriceTest = defaultRole;
        public static string AB20240604PriceTest
        {
            get { return ab20240604PriceTest; }
            set { ab20240604PriceTest = value; }
        }
    }
}
