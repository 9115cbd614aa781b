/*
 * Extracts, reads and creates zip archives with SharpZipLib. The nested Zip class does the work
 * and holds only a read buffer size. The static ZipUtil methods build a fresh Zip for each call,
 * with a 102400-byte buffer by default, except CreateFile, which uses the 2048-byte default.
 * Decompress writes every entry under an output directory and throws if an entry's path resolves
 * outside it. ReadEntry returns one named entry's bytes wrapped in an Option, and CreateFile packs
 * a single file into a new archive.
 */
using UnityEngine;
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Linq;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Utils
{
    public class ZipUtil
    {
        public class Zip
        {
            /// <summary>
            /// Size in bytes of the chunk array used when copying entry data; 2048 unless given.
            /// </summary>
            private int readBufferSize;

            public Zip()
            {
                this.readBufferSize = 2048;
            }

            public Zip(int readBufferSize)
            {
                this.readBufferSize = readBufferSize;
            }

            /// <summary>
            /// 指定パスに解凍
            /// </summary>
            public void Decompress(string inputFilePath, string outputDirectoryPath)
            {
                // The file is opened read-only and closed when extraction ends or throws.
                using (FileStream inputFileStream = new FileStream(inputFilePath, FileMode.Open, FileAccess.Read))
                    Decompress(inputFileStream, outputDirectoryPath);
            }

            public void Decompress(byte[] inputData, string outputDirectoryPath)
            {
                var inputStream = new MemoryStream(inputData);
                Decompress(inputStream, outputDirectoryPath);
            }

            public void Decompress(Stream inputStream, string outputDirectoryPath)
            {
                // Resolves the output directory to an absolute path ending in one separator, the
                // prefix every extracted path must start with; the trailing separator keeps a
                // sibling such as out2 from passing as inside out.
                string rootDir = Path.GetFullPath(outputDirectoryPath + "/");
                if (!rootDir.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    rootDir += Path.DirectorySeparatorChar;
                }

                using (ZipInputStream zis = new ZipInputStream(inputStream))
                {
                    ZipEntry entry = null;
                    while ((entry = zis.GetNextEntry()) != null)
                    {
                        // Entry names keep their archive-relative folders; for a directory entry
                        // such as dir/ the file name is empty and the directory name is dir.
                        string fileName = Path.GetFileName(entry.Name);
                        string directoryName = Path.GetDirectoryName(entry.Name);
                        string baseDir = outputDirectoryPath + "/" + directoryName;

                        // Checks before anything is created: with output data resolving to
                        // /abs/data/, an entry named ../x.txt gives data/../, which resolves to
                        // /abs/, fails the prefix test and throws IOException, so nothing is
                        // written for it.
                        EnsureInsideRoot(rootDir, baseDir + "/");
                        // Directory entries have no file to check; file entries are checked again
                        // with their file name appended.
                        if (!entry.IsDirectory)
                        {
                            EnsureInsideRoot(rootDir, baseDir + "/" + fileName);
                        }

                        // Missing folders, nested ones included, are created for every entry
                        // before a file is written into them.
                        if (!Directory.Exists(baseDir))
                        {
                            Directory.CreateDirectory(baseDir);
                        }

                        if (!entry.IsDirectory)
                        {
                            // FileMode.Create overwrites an existing file of the same name.
                            using (FileStream fileStream = new FileStream(baseDir + "/" + fileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                byte[] readData = new byte[readBufferSize];
                                int readSize;
                                // Read on the ZipInputStream returns data of the current entry
                                // only and 0 at its end, so this loop copies exactly one entry.
                                while ((readSize = zis.Read(readData, 0, readData.Length)) > 0)
                                {
                                    fileStream.Write(readData, 0, readSize);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Throws IOException unless path, made absolute, starts with rootDir by ordinal
            /// comparison.
            /// </summary>
            private static void EnsureInsideRoot(string rootDir, string path)
            {
                string fullPath = Path.GetFullPath(path);
                if (!fullPath.StartsWith(rootDir, StringComparison.Ordinal))
                {
                    throw new IOException("Entry is outside the output directory: " + path);
                }
            }

            /// <summary>
            /// 圧縮されたファイルを指定pathから読み込む
            /// </summary>
            /// <param name="path">アーカイブファイルのパス</param>
            /// <param name="entry">読み込む対象となるファイルパス（アーカイブ内基準）</param>
            /// <returns>エントリの中身</returns>
            public Option<byte[]> ReadEntry(string path, string entry, string password)
            {
                return ReadEntry(path, entry, new Some<string>(password));
            }

            public Option<byte[]> ReadEntry(string path, string entry)
            {
                return ReadEntry(path, entry, new None<string>());
            }

            /// <summary>
            /// Opens the archive file read-only and closes it after the stream overload returns.
            /// </summary>
            protected Option<byte[]> ReadEntry(string path, string entry, Option<string> password)
            {
                using (FileStream inputFileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    return ReadEntry(inputFileStream, entry, password);
                }
            }

            public Option<byte[]> ReadEntry(byte[] data, string entry, string password)
            {
                return ReadEntry(data, entry, new Some<string>(password));
            }

            public Option<byte[]> ReadEntry(byte[] data, string entry)
            {
                return ReadEntry(data, entry, new None<string>());
            }

            public Option<byte[]> ReadEntry(byte[] data, string entry, Option<string> password)
            {
                MemoryStream inputStream = new MemoryStream(data);
                return ReadEntry(inputStream, entry, password);
            }

            /// <summary>
            /// Scans entries in archive order and returns the bytes of the first non-directory
            /// entry whose name equals entry exactly and case-sensitively; returns None when the
            /// archive has no such entry.
            /// </summary>
            protected Option<byte[]> ReadEntry(Stream inputStream, string entry, Option<string> password)
            {
                using (var zis = new ZipInputStream(inputStream))
                {
                    // Sets the password through Each before the first entry is fetched.
                    password.Each(p => zis.Password = p);

                    ZipEntry current = null;
                    while ((current = zis.GetNextEntry()) != null)
                    {
                        if (current.IsDirectory)
                        {
                            continue;
                        }

                        if (current.Name != entry)
                        {
                            continue;
                        }

                        using (var stream = new MemoryStream())
                        {
                            byte[] readData = new byte[readBufferSize];
                            int readSize;
                            while ((readSize = zis.Read(readData, 0, readData.Length)) > 0)
                            {
                                stream.Write(readData, 0, readSize);
                            }

                            // Returns right after the first match, so later entries with the same
                            // name are never read.
                            return new Some<byte[]>(stream.ToArray());
                        }
                    }

                    return new None<byte[]>();
                }
            }

            /// <summary>
            /// ファイルの圧縮
            /// </summary>
            /// <param name="absoluteFilePath">圧縮するファイルの絶対パス</param>
            /// <param name="outputPath">出力先のパス</param>
            /// <param name="fileExtension">出力するアーカイブファイルの拡張子</param>
            public void CreateFile(string absoluteFilePath, string outputPath, string fileExtension)
            {
                // Example: save.json in /tmp/a with outputPath /out and extension .zip writes
                // /out/save.zip, holding one entry named save.json.
                string baseDir = Path.GetDirectoryName(absoluteFilePath);
                string baseFileName = Path.GetFileNameWithoutExtension(absoluteFilePath);
                string outputFilePath = Path.Combine(outputPath, baseFileName + fileExtension);

                using (FileStream outputFileStream = new FileStream(outputFilePath, FileMode.Create, FileAccess.ReadWrite))
                using (ZipOutputStream zos = new ZipOutputStream(outputFileStream))
                {
                    // Level 9 is the strongest compression SharpZipLib offers, trading speed for
                    // size.
                    zos.SetLevel(9);
                    // Stripping the folder part leaves just the file name as the entry name.
                    ZipNameTransform transform = new ZipNameTransform(baseDir);
                    string entryName = transform.TransformFile(absoluteFilePath);
                    ZipEntry entry = new ZipEntry(entryName);
                    FileInfo fileInfo = new FileInfo(absoluteFilePath);
                    // The entry records the file's last access time, attributes and length, all
                    // set before PutNextEntry writes the entry header.
                    entry.DateTime = fileInfo.LastAccessTime;
                    entry.ExternalFileAttributes = (int)fileInfo.Attributes;
                    entry.Size = fileInfo.Length;
                    zos.PutNextEntry(entry);

                    using (FileStream fileStream = new FileStream(absoluteFilePath, FileMode.Open, FileAccess.Read))
                    {
                        byte[] readData = new byte[readBufferSize];
                        int readSize;
                        while ((readSize = fileStream.Read(readData, 0, readData.Length)) > 0)
                        {
                            zos.Write(readData, 0, readSize);
                        }
                    }

                    // Finish writes the archive's closing directory; it must come after the last
                    // Write.
                    zos.Finish();
                }
            }
        }


        /// <summary>
        /// 指定パスに解凍
        /// </summary>
        public static void Decompress(string inputFilePath, string outputDirectoryPath, int readBufferSize = 102400)
        {
            // Each static call uses its own Zip instance, so no buffer size carries over between
            // calls.
            Zip zip = new Zip(readBufferSize);
            zip.Decompress(inputFilePath, outputDirectoryPath);
        }

        public static void Decompress(byte[] inputData, string outputDirectoryPath, int readBufferSize = 102400)
        {
            Zip zip = new Zip(readBufferSize);
            zip.Decompress(inputData, outputDirectoryPath);
        }

        /// <summary>
        /// 圧縮されたファイルを指定pathから読み込む
        /// </summary>
        /// <param name="path">アーカイブファイルのパス</param>
        /// <param name="entry">読み込む対象となるファイルパス（アーカイブ内基準）</param>
        /// <returns>エントリの中身</returns>
        public static Option<byte[]> ReadEntry(string path, string entry, int readBufferSize = 102400)
        {
            Zip zip = new Zip(readBufferSize);
            return zip.ReadEntry(path, entry);
        }

        public static Option<byte[]> ReadEntry(string path, string entry, string password, int readBufferSize = 102400)
        {
            Zip zip = new Zip(readBufferSize);
            return zip.ReadEntry(path, entry, password);
        }

        public static Option<byte[]> ReadEntry(byte[] data, string entry, int readBufferSize = 102400)
        {
            Zip zip = new Zip(readBufferSize);
            return zip.ReadEntry(data, entry);
        }

        public static Option<byte[]> ReadEntry(byte[] data, string entry, string password, int readBufferSize = 102400)
        {
            Zip zip = new Zip(readBufferSize);
            return zip.ReadEntry(data, entry, password);
        }

        /// <summary>
        /// ファイルの圧縮
        /// </summary>
        /// <param name="absoluteFilePath">圧縮するファイルの絶対パス</param>
        /// <param name="outputPath">出力先のパス</param>
        /// <param name="fileExtension">出力するアーカイブファイルの拡張子</param>
        public static void CreateFile(string absoluteFilePath, string outputPath, string fileExtension)
        {
            // Uses the 2048-byte default buffer, unlike the other static methods.
            Zip zip = new Zip();
            zip.CreateFile(absoluteFilePath, outputPath, fileExtension);
        }
    }
}
