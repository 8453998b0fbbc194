namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Texts of the dialogs: the names of the separators a file name can use, and the sample
    /// name that stands for the original title in previews.
    /// </summary>
    public static class StringResources
    {
        public static string Underline { get { return "Underscore"; } }
        public static string Dot { get { return "Dot"; } }
        public static string Comma { get { return "Comma"; } }
        public static string Dash { get { return "Dash"; } }
        public static string Space { get { return "Space"; } }
        public static string None { get { return "None"; } }
        public static string OriginalName { get { return "Original name"; } }
    }
}
