namespace PrimeFramework.Utilities.Scene
{
    public static class SceneUtility
    {
        /// <summary>
        /// The file name of a scene path without its extension ("" for none).
        /// </summary>
        public static string FileName(string path) =>
            string.IsNullOrEmpty(path) ? "" : System.IO.Path.GetFileNameWithoutExtension(path);
    }
}
