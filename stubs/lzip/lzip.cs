// Replaces the native zip plugin's global lzip class over System.IO.Compression: getFileInfo gives an
// archive's total unpacked size, decompress_File really unpacks it into the folder given (1 on success,
// a negative code on failure) while counting files and bytes done into the arrays the caller polls.
#pragma warning disable CS8981 // the plugin's own lower-case class name
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;

public static class lzip
{
    /// <summary>Total unpacked size in bytes of the archive (read from fileBuffer when given), or -1 when it
    /// cannot be read. path is accepted for the caller's signature and not used.</summary>
    public static long getFileInfo(string zipArchive, string path = null, byte[] fileBuffer = null)
    {
        try
        {
            using (ZipArchive archive = Open(zipArchive, fileBuffer))
            {
                long total = 0;
                foreach (ZipArchiveEntry entry in archive.Entries) total += entry.Length;
                return total;
            }
        }
        catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException)
        {
            return -1;
        }
    }

    /// <summary>Unpacks every entry under outPath. progress[0] counts the files done, proc[0] the bytes
    /// written. Returns 1 on success, -1 for an archive that cannot be opened, -2 for an entry that would
    /// land outside outPath, -3 for a write that failed.</summary>
    public static int decompress_File(string zipArchive, string outPath = null, int[] progress = null, byte[] fileBuffer = null, int[] proc = null)
    {
        ZipArchive archive;
        try { archive = Open(zipArchive, fileBuffer); }
        catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException || e is ArgumentException)
        {
            return -1;
        }

        using (archive)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(outPath) ? Path.GetDirectoryName(Path.GetFullPath(zipArchive)) : outPath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) root += Path.DirectorySeparatorChar;
            byte[] buffer = new byte[81920];
            try
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(root, entry.FullName));
                    if (!target.StartsWith(root, StringComparison.Ordinal)) return -2;
                    if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (Stream input = entry.Open())
                    using (FileStream output = File.Create(target))
                    {
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            if (proc != null) Interlocked.Add(ref proc[0], read);
                        }
                    }
                    if (progress != null) Interlocked.Increment(ref progress[0]);
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                return -3;
            }
        }
        return 1;
    }

    static ZipArchive Open(string zipArchive, byte[] fileBuffer)
    {
        Stream stream = fileBuffer != null ? new MemoryStream(fileBuffer, false) : (Stream)File.OpenRead(zipArchive);
        try { return new ZipArchive(stream, ZipArchiveMode.Read, false); }
        catch { stream.Dispose(); throw; }
    }
}
