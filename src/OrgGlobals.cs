using System;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Global settings and helper operations for the application.
	/// </summary>
	public class OrgGlobals
	{
		public const string VERSION = "1.0";
		public const int	SIZE_OF_SEARCH_ARRAY = 100;
		public static StringBuilder errorLog = new StringBuilder();
		/// <summary>
		/// Relative to the working directory at startup, not the executable, so starting from
		/// another folder changes these paths.
		/// </summary>
		public static string iTOrgAppFolder = Environment.CurrentDirectory;
		public static string iTOrgSystem = iTOrgAppFolder + "\\System";
		public static string errorLogLocation = iTOrgSystem + "\\error_log.dat";
		public static string helpFileLocation = iTOrgAppFolder + "\\iTOrgHelp.rtf";
		public static string desktopLoc = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
		public static string myMusicFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
		public static string iTunesLibraryLoc = myMusicFolder + "\\iTunes\\iTunes Music Library.xml";
		public static string programConfigName = "Settings.xml";
		public static string programConfigLoc = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
			"\\iTOrganize\\";
		/// <summary>
		/// Path to the settings file under the user's roaming application data folder.
		/// </summary>
		public static string programConfig = programConfigLoc + programConfigName;
		public static string websiteLink = "http://www.pridalia.com";
		public static string supportLink = "http://www.pridalia.com/support.htm";
	
		public OrgGlobals()
		{
		}

		//Operation to move a file from a src specified by the user to a destination specified by the user
		public static void moveFile(string srcFile, string dstFile)
		{
			//Use the File class static method Move to move a file from src to dst
			File.Move(srcFile,dstFile);
		} //end moveFileOperation

		//Operation to create a Directory
		public static void createDirectory(string folder)
		{
			//create the DirectoryInfo object with supplied folder
			DirectoryInfo dInfo = new DirectoryInfo(folder);

			//create the directory
			dInfo.Create();
	
		}//end createDirectory

		//Operation for deleting a directory
		public static void deleteDirectory(string folder)
		{

			//create the DirectoryInfo object with supplied folder
			DirectoryInfo dInfo = new DirectoryInfo(folder);

			//Check if the folder exists for deleting
			if(dInfo.Exists)
				dInfo.Delete(true);

		}//end deleteDirectory

		//Method to convert size of file to string from bytes
		public static string convertSizeToString(double bytes)
		{
			// Units are binary multiples: 1536 bytes gives "1.5 KB" and 1048576 bytes gives "1
			// MB".
			string newValue = "";

			//Below checks if we have bytes
			if(bytes < 1024)
			{
				// Values under 1024 are shown as they are, with no rounding, so 512 gives "512
				// Bytes".
				newValue = Convert.ToString(bytes) + " Bytes";
			}//end if

			//Below checks if we have kilobytes
			else if(bytes >= 1024 && bytes < 1048576)
			{

				// Rounded to one decimal: 1126 / 1024 = 1.0996, so the result is "1.1 KB".
				newValue = decimal.Round((decimal)(bytes/1024),1).ToString() + " KB";
			}//end elseif

			//Below checks if we have megabytes
			else if(bytes >= 1048576 && bytes < 1073741824)
			{
				newValue = decimal.Round((decimal)(bytes/(1024*1024)),1).ToString() + " MB";
			}//end elseif

			//check if we have gigabytes
			else if(bytes >= 1073741824)
			{
				// The product 1024*1024*1024 is 1073741824, which still fits in an int, so the
				// multiplication does not overflow.
				newValue = decimal.Round((decimal)(bytes/(1024*1024*1024)),1).ToString() + " GB";
			}//end elseif

			//return the new value
			return newValue;
		}//end convertSizeToString
	
		//operation for checking for file existance
		public static bool fileExists(string filePath)
		{
			//create a FileInfo object from the file
			FileInfo fInfo = new FileInfo(filePath);

			//check if the file exists
			if(fInfo.Exists)			
				return true;

			//file does not exists
			return false;
		}//end fileExists

		//Operation to delete a file specified as a **FULL path*************************
		public static void deleteFile(string location)
		{
			//check if the file exists
			if(File.Exists(location))
			{
				// A missing file is skipped without an error, but a locked or read-only file still
				// throws.
				File.Delete(location);
			}//end if

		}//end deleteFile

		//Operation to write information to a file
		public static void writeToFile(string data, string file)
		{
			//Creates the file needed to write out error log
			System.IO.FileStream fStream = new System.IO.FileStream(file,System.IO.FileMode.Append);
			
			//Create a Writering for outputing the data to a file as a stream
			System.IO.StreamWriter fWriter = new System.IO.StreamWriter(fStream);
			
			//Get the timeStamp
			DateTime dateTime = System.DateTime.Now;

			//write the erro message and a timestamp and close the object
			fWriter.WriteLine("\n\n\nError Log Time Stamp " + dateTime.ToString("g") + "\n");
			// The file is opened in Append mode, so each call adds a new timestamped block after
			// the old log.
			fWriter.Write(data);
			fWriter.Close();
		}//end writeToFile

		//Writes information to the registary
		public static void writeToRegistry(string value, string key)
		{

			//main application registry key
			Microsoft.Win32.RegistryKey newRegKey = Microsoft.Win32.Registry.CurrentUser;

			// CreateSubKey makes the key the first time it is used. Errors are appended to
			// errorLog and not rethrown.
			try{
				//Add or create the registry key
				newRegKey = newRegKey.CreateSubKey(@"Software\iTOrganize");

				//Build the new name/valuepair to reg
				newRegKey.SetValue(key,value);
			}//end try

			catch(System.Exception reg)
			{
				//add an error log message
				errorLog.Append(reg.ToString() + "\n" + reg.StackTrace);

			}//end catch registry operation

			finally
			{
				//close the registry object
				newRegKey.Close();
			}//end finally
	
		}//end writeToRegistry
				
		//read information from the registry!
		public static string readFromRegistry(string key)
		{
			// Stays null if the registry read throws, and is "nonreg" when the value is missing,
			// so callers must handle both.
			string regValue = null;

			//main application registry key
			Microsoft.Win32.RegistryKey newRegKey = Microsoft.Win32.Registry.CurrentUser;

			// Uses CreateSubKey even for reads, so reading also creates the key if it does not
			// exist.
			try{
				//Add or create the registry key
				newRegKey = newRegKey.CreateSubKey(@"Software\iTOrganize");

				//Read the value from the registry
				regValue = newRegKey.GetValue(key,"nonreg").ToString();
			}//end try

			catch(System.Exception reg)
			{
				//add an error log message
				errorLog.Append(reg.ToString() + "\n" + reg.StackTrace);

			}//end catch registry operation

			finally
			{
				//close the registry object
				newRegKey.Close();
			}//end finally

			//Return the requested value in the registry
			return regValue;
		}//end Read from registry
	}//end class iTOrgGlobals*************
}//end namespace
