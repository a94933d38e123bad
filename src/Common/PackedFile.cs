namespace Common
{
    public class PackedFile
    {
        /// <summary>
        /// The pack is stored as given and is not checked for null.
        /// </summary>
        public PackedFile(PackFile packFile)
        {
            PackFile = packFile;
        }

        // The pack that holds this file
        public PackFile PackFile { get; }
    }
}
