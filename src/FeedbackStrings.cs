namespace FileOps
{
    /// <summary>
    /// The texts that ShuffleFiles and OrderFiles return; Failure is followed by the exception message.
    /// </summary>
    public static class FeedbackStrings
    {
        public const string Success = "The files were moved.";
        public const string Failure = "The files could not be moved: ";
    }
}
