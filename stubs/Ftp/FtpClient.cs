// Stand-in for the FTP client (FtpClient): keeps the files in <data folder>/Ftp/<host>/ instead of contacting a server.
using System;
using System.IO;

public class FtpClient
{
	string _root;

	public bool IsError { get; private set; }
	/// <summary>The last reply's FTP code: 226 transfer done, 250 action done, 257 created, 213 status, 550 file unavailable.</summary>
	public int ResponseCode { get; private set; }

	public FtpClient(string host, string user, string password)
	{
		string name = host ?? "";
		int scheme = name.IndexOf("://", StringComparison.Ordinal);
		if (scheme >= 0) name = name.Substring(scheme + 3);
		foreach (char c in Path.GetInvalidFileNameChars()) name = name.Replace(c, '_');
		_root = Path.Combine(UnityEngine.HostEnvironment.DataPath ?? ".", "Ftp", name);
	}

	string Local(string path)
	{
		string relative = (path ?? "").Replace('\\', '/').Trim('/').Replace("..", "_");
		return Path.Combine(_root, relative);
	}

	/// <summary>
	/// Any failure is reported as 550 here, whereas an FTP server can answer with other failure
	/// codes such as 450 or 553.
	/// </summary>
	void Reply(bool ok, int code) { IsError = !ok; ResponseCode = ok ? code : 550; }

	public void UploadBytes(string path, byte[] data)
	{
		string file = Local(path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllBytes(file, data);
		Reply(true, 226);
	}

	public byte[] DownloadBytes(string path)
	{
		string file = Local(path);
		Reply(File.Exists(file), 226);
		return IsError ? null : File.ReadAllBytes(file);
	}

	public void CreateDirectory(string path)
	{
		Directory.CreateDirectory(Local(path));
		Reply(true, 257);
	}

	public long GetFileSize(string path)
	{
		string file = Local(path);
		Reply(File.Exists(file), 213);
		return IsError ? 0 : new FileInfo(file).Length;
	}

	/// <summary>The modification time as the number yyyyMMddHHmmss (UTC), the way an FTP server states it.</summary>
	public long GetFileModifiedDateTime(string path)
	{
		string file = Local(path);
		Reply(File.Exists(file), 213);
		return IsError ? 0 : long.Parse(File.GetLastWriteTimeUtc(file).ToString("yyyyMMddHHmmss"));
	}

	public string[] DirectoryListSimple(string path)
	{
		string dir = Local(path);
		Reply(Directory.Exists(dir), 226);
		if (IsError) return new string[0];
		return Array.ConvertAll(Directory.GetFileSystemEntries(dir), Path.GetFileName);
	}

	public string[] DirectoryListDetailed(string path)
	{
		string dir = Local(path);
		Reply(Directory.Exists(dir), 226);
		if (IsError) return new string[0];
		return Array.ConvertAll(Directory.GetFileSystemEntries(dir), e => {
			bool isDir = Directory.Exists(e);
			long size = isDir ? 0 : new FileInfo(e).Length;
			// The line has no link-count, owner or group columns, which a Unix ls -l listing
			// carries between the permissions and the size.
			return string.Format("{0} {1,10} {2:MMM dd HH:mm} {3}", isDir ? "drwxr-xr-x" : "-rw-r--r--", size, File.GetLastWriteTimeUtc(e), Path.GetFileName(e));
		});
	}
}
