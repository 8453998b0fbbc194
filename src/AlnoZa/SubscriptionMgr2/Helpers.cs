namespace AlnoZa.SubscriptionMgr2
{
    public static class Helpers
    {
        /// <summary>
        /// The public key that verifies activation answers. No key ships with the project, so
        /// none is given and no answer can be verified.
        /// </summary>
        public static string GetPk()
        {
            return "";
        }
    }
}
