using System;
using System.Management;  // for getting system-info
using System.IO;  // for file-related operations
using System.Security.Cryptography;  // for encrypting data
using System.Text;
using ESELLERATECONTROL350Lib;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Shareware implments trial and registration methods
	/// </summary>
	public class Shareware
	{
		// for eSellerate
		private const string publisher_ID = "PUBLISHER-ID-PLACEHOLDER";
		private const string eSeller_RefNum = "ESELLER-REFNUM-PLACEHOLDER";
		private const string preview_Cert = "PREVIEW-CERT-PLACEHOLDER";
		private const string activation_ID = "ACTIVATION-ID-PLACEHOLDER";
		private const string publisher_Key = "PUBLISHER-KEY-PLACEHOLDER";
		private int trialDays = 0;
		private string esellerPath = "";

		public Shareware(int evalDays, string path)
		{
			this.trialDays = evalDays;
			this.esellerPath = path;
		}

		/// <summary>
		/// Returns whether this software is registered or not.
		/// </summary>
		/// <param name="responseStr">Callback String with explanation of success/failure</param>
		public bool isRegistered(ref String responseStr)
		{
			// Registration is decided by confirmEsellerate alone.
			if (this.confirmEsellerate(ref responseStr))
				return true;

			return false;
		}

		public bool checkForUpdate(ref String responseStr)
		{
			int state;
			bool retVal = false;
			IeSeller seller = new eSellerClass();
			state = seller.SilentCheckForUpdate(
				Shareware.publisher_ID, Shareware.eSeller_RefNum, Shareware.preview_Cert, 1, null
				);
			// Only 0 returns true; -1 and -4 set a message, and any other value returns false
			// leaving responseStr as the caller passed it.
			switch(state)
			{
				case -1:
					responseStr = "No internet connection detected";
					break;
				case 0:
					retVal = true;
					break;
				case -4:
					responseStr = "This is the most current version";
					break;
				default:
					break;
			}
			return retVal;
		}

		/// <summary>
		/// Automatic update check
		/// </summary>
		public bool silentCheckForUpdate()
		{
			int state;
			bool retVal = false;
			IeSeller seller = new eSellerClass();
			state = seller.SilentCheckForUpdate(publisher_ID, eSeller_RefNum, preview_Cert, 1, null);
			if (state == 0)
				retVal = true;
			
			return retVal;
		}
		
		/// <summary>
		/// Registers the software via the eSellerate API
		/// </summary>
		/// <param name="responseStr">Callback String with explanation of success/failure</param>
		public bool register(ref string responseStr)
		{
			int state;
			int serialCount = 0;
			string serialNumber;
			bool retVal = false;

			IeSeller seller = new eSellerClass();

			state = seller.Purchase(
				Shareware.publisher_ID, Shareware.eSeller_RefNum, Shareware.preview_Cert,
				"http://www.pridalia.com/feedback.htm", null, null, 0,
				null, null, null, 
				Shareware.activation_ID, null
				);

			switch(state)
			{
				case 0:
					serialCount = seller.GetSerialNumberCount();
					serialNumber = seller.GetSerialNumber(serialCount);
					// Stored under the same registry name that getSerialNumber and
					// confirmEsellerate read.
					OrgGlobals.writeToRegistry(serialNumber, "SerialNumber");
					responseStr = "Product activation successful. Please restart iTOrganize for changes to take effect.";
					retVal = true;
					break;
				// This case, -25006 to -25008 and default return false without setting
				// responseStr.
				case -1:
					// No internet access
					break;
				case -2:
					responseStr = "eSellerateEngine not found";
					break;
				case -25000:
					responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25000)";
					break;
				case -25001:
					responseStr = "Product activation for iTOrganize failed. Our server may not have finished processing your order yet. Please recheck your serial number and try again in a few minutes.\n\n(Error = -25001";
					break;
				case -25002:
					responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25002)";
					break;
				case -25003:
					responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25003)";
					break;
				case -25004:
					responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25004)";
					break;
				case -25005:
					responseStr = "Product activation for iTOrganize failed. iTOrganize has reached the activation limit. Please contact the makers of iTOrganize for further information.\n\n(Error = -25005";
					break;
				case -25006:
					// Unknown Error
					break;
				case -25007:
					// Unknown Error
					break;
				case -25008:
					// Unknown Error
					break;
				case -25009:
					responseStr = "Product activation for iTOrganize failed. iTOrganize has already been registered on another computer. Please contact the makers of iTOrganize for further information.\n\n(Error = -25009";
					break;
				default:	
					break;
			}

			return retVal;
		}

		/// <summary>
		/// Wrapper function which returns the finalized serial number
		/// </summary>
		public string getSerialNumber()
		{
			return OrgGlobals.readFromRegistry("SerialNumber");
		}

		/// <summary>
		/// Verifies with eSellerate that the software is registered and
		/// activated successfully. The collected serial number is in the
		/// proper format and locally validated first. It then uses the eSeller
		/// API to verify the serial number and local registration.
		/// </summary>
		private bool confirmEsellerate(ref String responseStr)
		{
			bool retVal = false;
			int state, val;
			string revSerial;

			IeSeller seller = new eSellerClass();
			
			revSerial = OrgGlobals.readFromRegistry("SerialNumber");

			// "nonreg" skips server validation and counts as unregistered.
			if (revSerial == "nonreg")
				val = 0;
			else
				val = seller.ValidateSerialNumber(revSerial, "", "", Shareware.publisher_Key);
	
			string variableError = "GSTORGI";

			// A serial counts only if ValidateSerialNumber returns a positive value and its first
			// seven characters equal variableError; otherwise val is 0, retVal stays false and
			// responseStr is untouched.
			if (val > 0)
			{
				if (revSerial.Substring(0, 7) != variableError)
					val = 0;
			}
			else
				val = 0;

			if (val > 0)
			{
				// Now the serial number is valid. Check if it is registered on this
				// computer.
				state = seller.ValidateActivation(
					Shareware.publisher_ID, Shareware.activation_ID, revSerial);


				// Activation is tried only when the existing activation does not validate; the
				// switch sees the result of whichever call ran last.
				if (state != 0)
				{
					state = seller.ActivateSerialNumber(
						Shareware.publisher_ID, Shareware.activation_ID,
						revSerial, 0);
				}

				switch (state)
				{
					case 0:
						// Success:
						retVal = true;
						break;
					case -25000:
						responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25000)";
						break;
					case -25001:
						responseStr = "Product activation for iTOrganize failed. Our server may not have finished processing your order yet. Please recheck your serial number and try again in a few minutes.\n\n(Error = -25001";
						break;
					case -25002:
						responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25002)";
						break;
					case -25003:
						responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25003)";
						break;
					case -25004:
						responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = -25004)";
						break;
					case -25005:
						responseStr = "Product activation for iTOrganize failed. iTOrganize has reached the activation limit. Please contact the makers of iTOrganize for further information.\n\n(Error = -25005";
						break;
					case -25009:
						responseStr = "Product activation for iTOrganize failed. iTOrganize has already been registered on another computer. Please contact the makers of iTOrganize for further information.\n\n(Error = -25009";
						break;
					// These three fall through to the default message.
					case -25006:
						// Unknown Error
					case -25007:
						// Unknown Error
					case -25008:
						// Unknown Error
					default:
						responseStr = "Product activation for iTOrganize failed. Please contact the makers of iTOrganize for further information.\n\n(Error = default)";
						break;
				}
				
			}

			return retVal;
		}

		

#region Trial Detection and Support

		/// <summary>
		/// Wrapper function to return the remaining evaluation days
		/// </summary>
		public int GetEvalDays()
		{
			// Footprint inforation
			Trial tryDays = new Trial(esellerPath, trialDays);
			return tryDays.DaysRemaining();
		}
#endregion

	}
	
	/// <summary>
	/// Trial implements methods that allow the software to
	/// be effectively used as an evaluation (30 days or trial period).
	/// This allows the user to run the software for a certain amount of
	/// time (as designated by eSellerate)
	///
	/// I am unincharge of the actual place the trial file is stored,
	/// this just manages it, and all management occurs in here.
	/// </summary>
	public class Trial
	{
		private string baseString;
		private string filePath;
		private int trialPeriod;
		public byte[] key = new byte[]
			{
				1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24
			};

		private byte[] iv = new byte[8];

		public Trial(string path, int trialDays)
		{
			filePath = path;
			trialPeriod = trialDays;
			// baseString is built from this machine's hardware values, so a file written on
			// another machine fails the comparison in CheckHideFile.
			baseString = Encrypt(InverseByBase(GetSystemInfo("iTOrganize"),10));
		}

		/// <summary>
		/// Amount of days remaining of trial
		/// </summary>
		/// <returns>amount of days</returns>
		public int DaysRemaining()
		{
			FileInfo fFileInfo = new FileInfo(filePath);
			
			if (!fFileInfo.Exists)
			{
				// No file starts a new trial and reports the full period.
				this.MakeHideFile();
				return trialPeriod;
			}
			
			return this.CheckHideFile();
			
		}

		/// <summary>
		/// Core of the class, makes copies of trial file
		/// </summary>
		private void MakeHideFile()
		{
			string st = DateTime.Now.Ticks + ";" + trialPeriod +
					";" + baseString;

			st = st + "&" + DateTime.Now.Ticks + ";" + trialPeriod +
					";" + baseString;
			
			this.WriteFile(filePath, st);
		}
		
		/// <summary>
		/// UN-encrypts the stored in trial file, and verifies values with
		/// checking boxes
		/// </summary>
		private int CheckHideFile()
		{
			string[] Firstltr, SecondLtr;
			int RetVal = 0;
			
			try
			{
				string st = this.ReadFile(filePath);
				string[] CheckRecord = st.Split('&');
				// Any count of records other than two gives zero days.
				if (CheckRecord.Length != 2) { return 0; }

				Firstltr = CheckRecord[0].Split(';');
				SecondLtr = CheckRecord[1].Split(';');
			
				// A baseString mismatch leaves RetVal at 0 and the file untouched.
				if( (baseString == Firstltr[2]) && (Firstltr[2] == SecondLtr[2])  )
				{
					// A period stored under a different trialPeriod gives zero days.
					if ( (System.Convert.ToInt32(Firstltr[1]) != trialPeriod) || (System.Convert.ToInt32(SecondLtr[1]) != trialPeriod))
					{
						return 0;
					}
					
					DateTime FirstDT = new DateTime(System.Convert.ToInt64(Firstltr[0]));
					DateTime SecondDT = new DateTime(System.Convert.ToInt64(SecondLtr[0]));

					TimeSpan span = DateTime.Now.Subtract(FirstDT);
					// With trialPeriod 30 and a start 12 days ago this is 18; past the end it goes
					// negative, as nothing clamps it.
					RetVal =  trialPeriod - span.Days;

				
					// The clock must be later than the last check, and the last check not before
					// the start. Otherwise the file is overwritten with an empty payload, which on
					// the next read splits into one record and gives 0.
					if ( (DateTime.Now.Ticks > SecondDT.Ticks) &&
						(SecondDT.Ticks >= FirstDT.Ticks) && (RetVal <= trialPeriod) )
					{
						// The first record goes back unchanged; only the second is replaced with
						// now.
						string tmp_buff = String.Join(";", Firstltr);

						tmp_buff = tmp_buff + 
							"&" + DateTime.Now.Ticks + ";" + trialPeriod +
							";" + baseString;
			
						this.WriteFile(filePath, tmp_buff);
					}
					else
					{
						this.WriteFile(filePath, "");
						RetVal = 0;
					}
				}
			}
			catch (Exception)
			{
				// Any decrypt, parse or index failure gives zero days.
				RetVal = 0;
			}

			return RetVal;
		}

		/// <summary>
		/// Gets your system's finitesisimal information
		/// </summary>
		/// <param name="SoftwareName">obfuscate with this parameter</param>
		private string GetSystemInfo(string SoftwareName)
		{
			// The order of this selection is totally arbitrary. Don't change it.
			SoftwareName = SoftwareName + RunQuery("Processor","ProcessorId");
			SoftwareName = SoftwareName + RunQuery("BaseBoard", "Product");
			SoftwareName = SoftwareName + RunQuery("BaseBoard", "Manufacturer");
			SoftwareName = SoftwareName + RunQuery("DiskDrive", "Signature");
			SoftwareName = SoftwareName + RunQuery("VideoController", "Caption");
			SoftwareName = SoftwareName + RunQuery("PhysicalMedia", "SerialNumber");
			SoftwareName = SoftwareName + RunQuery("BIOS", "Version");
			SoftwareName = SoftwareName + RunQuery("OperatingSystem", "SerialNumber");

			SoftwareName = this.RemoveUseLess(SoftwareName);

			// Under 25 characters, the method calls itself with the cleaned string as the new
			// prefix, appending the same values again until 25 is reached.
			if (SoftwareName.Length < 25)
				return this.GetSystemInfo(SoftwareName);

			// The result is exactly 25 upper-case letters or digits.
			SoftwareName = SoftwareName.Substring(0, 25);
			
			return SoftwareName.ToUpper();
		}

		/// <summary>
		/// Removes illegal characters from the whole string.
		/// </summary>
		private string RemoveUseLess(string st)
		{
			char ch;
			// Walking from the end means Remove never shifts a character not yet visited.
			for (int iterator = (st.Length - 1);iterator >= 0;iterator--)
			{
				ch = Char.ToUpper(st[iterator]);
				if(((ch < 'A') || (ch >'Z')) && ((ch<'0') || (ch>'9')) )
				{
					st = st.Remove(iterator, 1);
				}

			}

			return st;
		}

		/// <summary>
		/// Runs a WMI query with the specific parameters
		/// </summary>
		/// <param name="TableName">TableName (Win32 __ )</param>
		/// <param name="MethodName">Method (Column) Name</param>
		private string RunQuery(string TableName, string MethodName)
		{
			ManagementObjectSearcher objMOS = new ManagementObjectSearcher("Select * from Win32_" + TableName);

			foreach (ManagementObject objMj in objMOS.Get() )
			{
				try
				{
					// A property that is null or fails to read throws here, and the next object is
					// tried.
					return objMj[MethodName].ToString();
				}
				catch (Exception)
				{}  // error found? nothing to do, shrug, continue.
			}

			// Returned when no object yields the property, so an empty table still adds a fixed
			// piece.
			return "012345";
		}

		/// <summary>
		/// Reads file and decrypts it with our key/iv combo
		/// </summary>
		/// <param name="FilePath">file name</param>
		/// <returns>decrypted data</returns>
		private string ReadFile(string FilePath)
		{
			FileInfo fFileInfo = new FileInfo(FilePath);
			
			if (!fFileInfo.Exists)
				return string.Empty; // empty string

			FileStream fStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
			TripleDES tDes = new TripleDESCryptoServiceProvider();
			CryptoStream crStream = new CryptoStream(fStream, tDes.CreateDecryptor(key,iv),CryptoStreamMode.Read);

			StringBuilder totalText = new StringBuilder();

			int readByte;

			// The ciphertext is at least as long as the text, so this bound is reached only after
			// the zero byte that WriteFile appends stops the loop.
			for (long longer = 0; longer < fStream.Length; longer++)
			{
				readByte = crStream.ReadByte();
				if (readByte == 0)
					break;
				// Each byte maps to one char, matching the ASCII encoding WriteFile uses.
				totalText.Append( Convert.ToChar(readByte) );
			}

			crStream.Close();
			fStream.Close();

			return totalText.ToString();
		}

		/// <summary>
		/// Writes an encrypted file (unreadable)
		/// </summary>
		/// <param name="FilePath">destination</param>
		/// <param name="Data">data being wrote</param>
		private void WriteFile(string FilePath, string Data)
		{
			// FileMode.Create replaces any earlier content.
			FileStream fStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write);
			TripleDES tDes = new TripleDESCryptoServiceProvider();
			CryptoStream crStream = new CryptoStream(fStream, tDes.CreateEncryptor(key,iv),CryptoStreamMode.Write);

			byte[] bytArray = Encoding.ASCII.GetBytes(Data);
			crStream.Write(bytArray, 0, bytArray.Length);
			// A trailing zero byte marks the end of the text for ReadFile.
			crStream.WriteByte(0);

			crStream.Close();
			fStream.Close();
		}
		
		/// <summary>
		/// Obfuscator algorithm, rearranges your data.
		/// </summary>
		private string Encrypt(string st)
		{
			char iter;
			int position;
			int len = st.Length;

			for (int n_d=0; n_d < len;n_d++)
			{
				// Each character moves to (index × char code) mod length, on the string as already
				// changed. For "AB": 'A' stays at 0, then 'B' (66) goes to 66 mod 2 = 0, giving
				// "BA".
				position = n_d * Convert.ToUInt16(st[n_d]);
				position = position % len;
				
				iter = st[n_d];
				st = st.Remove(n_d, 1);
				st = st.Insert(position, iter.ToString());
			}
			return st;
		}

		/// <summary>
		/// Does an inversion based on the base
		/// </summary>
		private string InverseByBase(string st, int MoveBase)
		{
			StringBuilder total = new StringBuilder();
			string repair;
			int after;
			for (int iterator = 0;iterator < st.Length;iterator = iterator + MoveBase)
			{
				// Splits into chunks of MoveBase and reverses each: 25 characters with base 10
				// give chunks of 10, 10 and 5.
				if ((iterator+MoveBase) > st.Length-1)
				{after = st.Length - iterator;}
				else
				{ after = MoveBase;}

				repair = st.Substring(iterator, after);
				total.Append(this.InverseString(repair));
			}

			return total.ToString();
		}

		/// <summary>
		/// Inverses a "word", the word cannot contain spaces.
		/// </summary>
		/// <param name="st">the string before reversal</param>
		/// <returns>the string after reversal</returns>
		private string InverseString(string st)
		{
			StringBuilder rev = new StringBuilder();
			for (int iterator = st.Length-1; iterator >= 0;iterator--)
			{
				rev.Append(st[iterator]);
			}
			return rev.ToString();
		}

		
	}
}
