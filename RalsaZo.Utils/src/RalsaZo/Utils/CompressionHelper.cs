/*
 * Compresses and extracts data in two formats. Single UTF-8 strings use GZip through
 * System.IO.Compression, and ZIP archives use SharpZipLib for files on disk or in-memory byte
 * arrays. The extraction methods walk the archive entry by entry and build each target path. They
 * pass it through IsInsideFolder, so an entry whose folder resolves outside the target folder is
 * written into that folder's root instead. The stream overload extracts into the system temp
 * folder, reads each written file back as text, optionally checks it as XML and deletes it. The
 * path overloads leave the extracted files in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace RalsaZo.Utils
{
    public class CompressionHelper
    {
        public static Byte[] ZipText(string str)
        {
            using (var msi = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            {
                using (var mso = new MemoryStream())
                {
                    // The GZip stream must be disposed before mso.ToArray so its final block and
                    // trailer are written. Reading the buffer inside this block would return
                    // truncated data.
                    using (var gs = new GZipStream(mso, CompressionMode.Compress))
                    {
                        msi.CopyTo(gs);
                    }

                    return mso.ToArray();
                }
            }
        }

        public static string UnzipText(Byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            {
                using (var mso = new MemoryStream())
                {
                    using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                    {
                        gs.CopyTo(mso);
                    }

                    // Bytes are decoded as UTF-8, the encoding ZipText uses, so the pair
                    // round-trips a string.
                    return Encoding.UTF8.GetString(mso.ToArray());
                }
            }
        }

        public static void ZipFile(string sourceFolderPath, string[] sourceFilePaths, string targetFilePath)
        {
            using (var zStream = new FileStream(targetFilePath, FileMode.Create))
            {
                using (var zipStream = new ZipOutputStream(zStream))
                {
                    // Level 9 is the highest Deflate compression level.
                    zipStream.SetLevel(9);
                    byte[] buffer = new byte[4096];
                    foreach (var filePath in sourceFilePaths)
                    {
                        // Entries are named by file name alone, so source files from different
                        // folders that share a name become two entries with the same name.
                        var zEntry = new ZipEntry(Path.GetFileName(filePath));

                        zEntry.DateTime = DateTime.Now;
                        zipStream.PutNextEntry(zEntry);

                        using (var compressionInputStream = System.IO.File.OpenRead(filePath))
                        {
                            StreamUtils.Copy(compressionInputStream, zipStream, buffer);
                        }
                    }

                    // Finish writes the archive's central directory, which readers need to list
                    // the entries.
                    zipStream.Finish();
                    zipStream.Close();
                }
            }
        }

		public static byte[] ZipByteArrays(Dictionary<string, byte[]> contentItems)
		{
			byte[] returnBytes;
			using (var compressedFileStream = new MemoryStream())
			{
				using (var zipStream = new ZipOutputStream(compressedFileStream))
				{
					zipStream.SetLevel(9);
					byte[] buffer = new byte[4096];
					foreach (var item in contentItems)
					{
						// Each dictionary key becomes the entry name as given, so a key containing
						// slashes creates folders inside the archive.
						var zEntry = new ZipEntry(item.Key);

						zEntry.DateTime = DateTime.Now;
						zipStream.PutNextEntry(zEntry);

						using (Stream source = new MemoryStream(item.Value))
						{
							StreamUtils.Copy(source, zipStream, buffer);
						}
					}

					zipStream.Finish();
					zipStream.Close();

					// Taken after Finish and Close so the buffer holds the complete archive.
					// MemoryStream.ToArray still works after the stream is closed.
					returnBytes = compressedFileStream.ToArray();
				}
			}

			return returnBytes;
		}

		/// <summary>
		/// Returns the text of each extracted file in archive order; an archive with a.xml and
		/// b.xml gives two strings. With isXmlZip true, a file that fails the XmlHelper.IsXML check
		/// throws. With ignoreWriteErrors true, that file is instead skipped and left out of the
		/// result.
		/// </summary>
		public static List<string> UnZipFile(Stream stream, int maxCountFiles = 0, bool ignoreWriteErrors = false, bool isXmlZip = true)
		{
			List<string> files = new List<string>();
			List<string> listFilesError = new List<string>();
			List<string> listFilesZips = new List<string>();

			try
			{
				// Extracted files go straight under the system temp folder, keeping their entry
				// subfolders.
				string targetFolderPath = System.IO.Path.GetTempPath();

				var zipInputStream = new ZipInputStream(stream);
                // GetNextEntry returns null after the last entry, which ends the loop.
                while (zipInputStream.GetNextEntry() is ZipEntry entry)
                {

                    Console.WriteLine(entry.Name);

						string directoryName = Path.GetDirectoryName(entry.Name);
						string targetDirectory = Path.Combine(targetFolderPath, directoryName);
						string fileName = Path.GetFileName(entry.Name);
						// With temp folder /tmp, entry "docs/a.xml" lands at /tmp/docs/a.xml.
						// Entry "../x/a.xml" resolves outside /tmp, so it lands at /tmp/a.xml.
						string targetFile = Path.Combine(IsInsideFolder(targetFolderPath, targetDirectory) ? targetDirectory : targetFolderPath, fileName);

						// Create the directory if it does not exist
						if (directoryName.Length > 0 && IsInsideFolder(targetFolderPath, targetDirectory) && !Directory.Exists(targetDirectory))
						{
							Directory.CreateDirectory(targetDirectory);
						}

						// Write the file to ouput folder
						if (fileName != String.Empty)
						{
							// Cleanup
							if (File.Exists(targetFile))
							{
								// An existing file at the target is replaced, so two entries that
								// map to the same path leave only the later one.
								File.Delete(targetFile);
							}

							// Ensure directory exists
							FileInfo fileInfo = new FileInfo(targetFile);
							if (!fileInfo.Directory.Exists)
							{
								fileInfo.Directory.Create();
							}

							using (FileStream streamWriter = File.Create(targetFile))
							{
								try
								{
									int size = 2048;
									byte[] data = new byte[2048];
									while (true)
									{
										// Read returns bytes of the current entry only and 0 at
										// its end, which stops the copy.
										size = zipInputStream.Read(data, 0, data.Length);
										if (size > 0)
										{
											streamWriter.Write(data, 0, size);
										}
										else
										{
											break;
										}
									}

									// Only files written without error are read back below.
									listFilesZips.Add(targetFile);
								}
								catch (Exception ex)
								{
									listFilesError.Add(targetFile);
									// This exception is caught again by the outer catch and
									// wrapped once more.
									if (!ignoreWriteErrors)
										throw new InvalidOperationException($"Erro ao gravar arquivo: {targetFile} -- {ex.Message}", ex);
								}
							}
						}
					}

            // Runs after every entry is written, so all files are on disk before the first one is
            // checked or read.
            listFilesZips.ForEach((filePath) =>
            {
                try
                {
                    //Abrir o arquivo em stream para validar o arquivo
                    if (System.IO.File.Exists(filePath))
                    {
                        using (FileStream streamReader = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            // With isXmlZip false, any content is read as text.
                            if (isXmlZip && !XmlHelper.IsXML(streamReader))
                                throw new FileFormatException("Formato do arquivo inválido.");

                            using (var reader = new StreamReader(streamReader))
                            {
                                files.Add(reader.ReadToEnd());

                                reader.Close();
                                streamReader.Close();
                            }

                        }

                        // The temp copy is deleted only after its text was read.
                        System.IO.File.Delete(filePath);
                    }
                }
                catch (Exception ex)
                {
                    listFilesError.Add(filePath);
                    if (!ignoreWriteErrors)
                        throw new InvalidOperationException($"Erro ao ler arquivo decompactado: {filePath} -- {ex.Message}", ex);
                }
                return;
            });

					
					return files;
			}
			catch (Exception ex)
			{
				// Every failure, including the rethrows above, surfaces as
				// InvalidOperationException with the earlier exception as its inner one.
				throw new InvalidOperationException($"Erro ao descompactar arquivo: {ex.Message}", ex);
			}
		}

		public static void UnZipFile(string sourceFilePath, string targetFolderPath)
		{
			// Extracts with write errors ignored and the list of failed files discarded.
			List<string> listFilesError;
			UnZipFile(sourceFilePath, targetFolderPath, true, out listFilesError);
		}

		/// <summary>
		/// Same entry handling as the stream overload, but files stay in targetFolderPath and are
		/// not read back. With ignoreWriteErrors true, failed writes are collected in
		/// listFilesError; otherwise the first one throws.
		/// </summary>
		public static void UnZipFile(string sourceFilePath, string targetFolderPath, bool ignoreWriteErrors, out List<string> listFilesError)
		{
			listFilesError = new List<string>();

			try
			{
				using (var fileStreamIn = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
				{
					using (var zipInStream = new ZipInputStream(fileStreamIn))
					{
                    while (zipInStream.GetNextEntry() is ZipEntry entry)
                    {

                        Console.WriteLine(entry.Name);

							string directoryName = Path.GetDirectoryName(entry.Name);
							string targetDirectory = Path.Combine(targetFolderPath, directoryName);
							string fileName = Path.GetFileName(entry.Name);
							string targetFile = Path.Combine(IsInsideFolder(targetFolderPath, targetDirectory) ? targetDirectory : targetFolderPath, fileName);

							// Create the directory if it does not exist
							if (directoryName.Length > 0 && IsInsideFolder(targetFolderPath, targetDirectory) && !Directory.Exists(targetDirectory))
							{
								Directory.CreateDirectory(targetDirectory);
							}

							// Write the file to ouput folder
							if (fileName != String.Empty)
							{
								// Cleanup
								if (File.Exists(targetFile))
								{
									File.Delete(targetFile);
								}

                            //Ensure directory exists
                            FileInfo fileInfo = new FileInfo(targetFile);
                            if (!fileInfo.Directory.Exists)
                            {
                                fileInfo.Directory.Create();
                            }

                            using (FileStream streamWriter = File.Create(targetFile))
                            {
                                try
                                {
                                    int size = 2048;
                                    byte[] data = new byte[2048];
                                    while (true)
                                    {
                                        size = zipInStream.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            streamWriter.Write(data, 0, size);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    listFilesError.Add(targetFile);
                                    if (!ignoreWriteErrors)
                                        throw new InvalidOperationException($"Erro ao gravar arquivo: {targetFile} -- {ex.Message}", ex);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
				// The message names both the archive and the target folder.
				throw new InvalidOperationException($"Erro ao descompactar arquivo: {sourceFilePath} na pasta: {targetFolderPath} -- Exception: {ex.Message}", ex);
			}
		}

		/// <summary>
		/// Resolves both paths to full form and reports whether path lies at or under folderPath.
		/// Relative input resolves against the current directory, and null or empty input is
		/// treated as ".".
		/// </summary>
		private static bool IsInsideFolder(string folderPath, string path)
		{
			string separator = Path.DirectorySeparatorChar.ToString();
			string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
			// The trailing separator stops a sibling with a common prefix from passing: base /tmp/
			// is not a prefix of /tmp2/.
			if (!baseFull.EndsWith(separator))
				baseFull += separator;

			// An entry with no folder makes path equal to folderPath, which counts as inside.
			string full = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
			if (!full.EndsWith(separator))
				full += separator;

			// Ordinal comparison is case-sensitive, so a path differing from the base only in
			// letter case counts as outside.
			return full.StartsWith(baseFull, StringComparison.Ordinal);
		}

	}
}
