// Stand-in for the phone's media library (Microsoft.Xna.Framework.Media): SavePicture writes the picture into the
// user's pictures folder (a "SavedPictures" folder below it), and GetPath returns that file's path.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Picture
    {
        internal Picture(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }

        public string Name { get; private set; }

        internal string Path { get; private set; }
    }

    public sealed class MediaLibrary
    {
        public Picture SavePicture(string name, Stream source)
        {
            string folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "SavedPictures");
            Directory.CreateDirectory(folder);
            string fileName = string.Join("_", name.Split(System.IO.Path.GetInvalidFileNameChars()));
            string path = System.IO.Path.Combine(folder, fileName);
            using (FileStream file = File.Create(path))
            {
                source.CopyTo(file);
            }

            return new Picture(name, path);
        }
    }
}

namespace Microsoft.Xna.Framework.Media.PhoneExtensions
{
    public static class MediaLibraryExtensions
    {
        public static string GetPath(this Picture picture)
        {
            return picture.Path;
        }
    }
}
