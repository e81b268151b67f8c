/*
 * Contract for a connection to a hardware device: opening and closing it, setting and reading its
 * language and clock, and managing its files and directories. It also lists diagnostic exports and
 * reaches any hardware interface through GetInterface or OperateOnInterface. Open takes a wait
 * time for the instrument service, and Dispose releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ConfigBase.Model;

namespace ConfigBase.Device
{
	public interface IDeviceConnection : IDisposable
	{
		void SetLanguageSettings(GsiCultureInfo cultureInfo, bool setHiddenFile);
		GsiCultureInfo GetLanguageSettings();

		void SetDateAndTime(DateTime dateAndTime);
		DateTime? GetDateAndTime();

		byte[] ReadFileBytes(string path);
		string ReadTextFile(string path);
		string ReadTextFile(string path, Encoding encoding);
		void SaveFile(string filePath, byte[] bytes);
		void SaveTextFile(string filePath, string fileText);
		void SaveTextFile(string filePath, string fileText, Encoding encoding);

		string[] GetDirectoryNames(string path);
		string[] GetFileNames(string path, bool includePathInName);
	    string[] GetFileNames(string path);
        string[] GetExportFileNames();

        Dictionary<string, byte[]> GetDeviceFiles(IEnumerable<string> filesToGet);
		void CreateDirectory(string path);
		void DeleteDirectory(string path);
		void DeleteFile(string path);

		T GetInterface<T>();
		void OperateOnInterface<T>(Action<T> action);

	    bool Open(int instrumentServiceWaitTime);
	    void Close();
	}
}
