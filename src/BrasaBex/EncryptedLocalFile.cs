using System;
using System.IO;
using System.Text;

using System.Security.Cryptography;

namespace BrasaBex
{
	// A text file encrypted with AES, read a line at a time.
	public class EncryptedLocalReader
	{
		private StreamReader m_reader;

		public EncryptedLocalReader(string path, string key, byte[] iv)
		{
			Aes aes = Aes.Create();
			m_reader = new StreamReader(new CryptoStream(File.OpenRead(path), aes.CreateDecryptor(Encoding.UTF8.GetBytes(key), iv), CryptoStreamMode.Read));
		}

		public string ReadLine()
		{
			return m_reader.ReadLine();
		}

		public void Close()
		{
			m_reader.Close();
		}
	}

	// A text file encrypted with AES, written a line at a time; Close ends the file.
	public class EncryptedLocalWriter
	{
		private StreamWriter m_writer;

		public EncryptedLocalWriter(string path, string key, byte[] iv)
		{
			Aes aes = Aes.Create();
			m_writer = new StreamWriter(new CryptoStream(File.Create(path), aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), iv), CryptoStreamMode.Write));
		}

		public void WriteLine(string line)
		{
			m_writer.WriteLine(line);
		}

		public void Close()
		{
			m_writer.Close();
		}
	}
}
