/*
 * Reads a text file that another process may still be writing, through one read-only stream opened
 * with shared read/write access. Each ReadFile call returns only the text added since the previous
 * call, split on newline, because the stream position carries over. CloseFile releases the stream.
 */
using System;
using System.IO;

namespace LANNOLOR.TriangleMesh.Data
{
	public class FileMonitor
	{
		private string InputPath;
		private FileStream fs;
		
		public FileMonitor(string path)
		{
			InputPath = path;
			if (File.Exists(path))
				fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

		}
		
		public string[] ReadFile()
		{
			const int nLength = 1024; // block read length
			string[] rslt = new string[0];

			// A file that was missing at construction is opened on the first call that finds it.
			if (fs == null)
				if (File.Exists(InputPath))
					fs = new FileStream(InputPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			
			if (fs != null)
			{
				byte[] byData = new byte[nLength];
				System.Text.StringBuilder bu = new System.Text.StringBuilder();
				int nRead;
				while ((nRead = fs.Read(byData, 0, nLength)) != 0)
				{
					// Each block is decoded as ASCII on its own.
					System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
					bu.Append(enc.GetString(byData, 0, nRead));
					byData = new byte[nLength];
				}
				if (bu.Length > 0)
					rslt = bu.ToString().Split('\n');
			}
			return rslt;
		}
		
		public void CloseFile()
		{
			if (fs != null) fs.Close();
		}
	
	}
}
