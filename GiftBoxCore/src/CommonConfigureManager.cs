/*
 * Keeps key/value settings in an XML tree that is stored AES-encrypted in a file under the common
 * application data folder. Every public getter, setter and delete first calls Reload, which
 * rereads and decrypts the file, then works on the fresh tree under _configureLock. Setters and
 * deletes write the tree back at once through Save. Sections are elements named "<section>.Common"
 * and keys are child elements named "Key<key>". Failed lookups return an empty string, an empty
 * dictionary or null instead of throwing.
 */
namespace GiftBox.Core
{
	using System;
	using System.Text;
	using System.IO;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using System.Security.Cryptography;
	using System.Management;

	using GiftBox.Common;

	internal class CommonConfigureManager : SingletonBase<CommonConfigureManager>
	{
		#region Property
		/// <summary>
		/// Serializes access to the loaded tree; Reload takes it while reinitializing, so no reader
		/// works on a document that is only half replaced.
		/// </summary>
		object _configureLock;

		#region Source
		/// <summary>
		/// Suffix added to every section element name and to the file name; the constructor fixes
		/// it to "Common".
		/// </summary>
		internal string Source { get; private set; }
		#endregion Source

		#region string _configFilePath
		string _configFilePath;
		#endregion string _configFilePath

		#region Xml
		XDocument _xDocConfigure;
		XElement _configRoot;
		#endregion Xml
		#endregion Property

		#region Singleton
		CommonConfigureManager()
		{
			this.Source = "Common";
			_configureLock = new object();
		}
		#endregion Singleton

		#region public
		#region string GetConfig(string section, string key)
		/// <summary>
		/// Example: section "Net" with key "Url" reads the text of element Net.Common/KeyUrl. A
		/// missing element makes .Value throw, the exception is swallowed, and an empty string
		/// comes back.
		/// </summary>
		public string GetConfig(string section, string key)
		{
			this.Reload();

			var rtnVal = string.Empty;
			try
			{
				lock (_configureLock)
				{
					rtnVal = _configRoot.Element(section + "." + this.Source).Element("Key" + key).Value;
				}
			}
			catch (Exception)
			{
			}
			return rtnVal;
		}

		/// <summary>
		/// Dictionary keys are element names with the leading "Key" removed, so KeyUrl becomes
		/// "Url". A child whose name is shorter than three characters, or a duplicate name, throws
		/// on its own and only that child is skipped.
		/// </summary>
		public Dictionary<string, string> GetConfig(string section)
		{
			this.Reload();

			var rtnVal = new Dictionary<string, string>();
			try
			{
				lock (_configureLock)
				{
					foreach (var item in _configRoot.Element(section + "." + this.Source).Elements())
					{
						try
						{
							rtnVal.Add(item.Name.LocalName.Substring("Key".Length), item.Value);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return rtnVal;
		}


		/// <summary>
		/// Returns the first child element under the key node rather than its text, or null if the
		/// section, key or child is missing.
		/// </summary>
		public XElement GetConfigXml(string section, string key)
		{
			this.Reload();

			XElement rtnVal = null;
			try
			{
				lock (_configureLock)
				{
					rtnVal = _configRoot.Element(section + "." + this.Source).Element("Key" + key).Elements().FirstOrDefault();
				}
			}
			catch (Exception)
			{
			}
			return rtnVal;
		}

		/// <summary>
		/// Uses the same key naming as the string overload; a key node with no child element maps
		/// to null.
		/// </summary>
		public Dictionary<string, XElement> GetConfigXml(string section)
		{
			this.Reload();

			var rtnVal = new Dictionary<string, XElement>();
			try
			{
				lock (_configureLock)
				{
					foreach (var item in _configRoot.Element(section + "." + this.Source).Elements())
					{
						try
						{
							rtnVal.Add(item.Name.LocalName.Substring("Key".Length), item.Elements().FirstOrDefault());
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return rtnVal;
		}
		#endregion string GetConfig(string section, string key)

		#region void SetConfig(string section, string key, string value)
		/// <summary>
		/// Creates the section and key elements when absent, so a new key can be set directly. The
		/// save runs inside the lock, so the file written matches the tree just changed.
		/// </summary>
		public void SetConfig(string section, string key, string value)
		{
			this.Reload();

			lock (_configureLock)
			{
				try
				{
					XElement nodeSeg = _configRoot.Element(section + "." + this.Source);
					if (nodeSeg == null)
					{
						nodeSeg = new XElement(section + "." + this.Source);
						_configRoot.Add(nodeSeg);
					}

					XElement nodeKey = nodeSeg.Element("Key" + key);
					if (nodeKey == null)
					{
						nodeKey = new XElement("Key" + key);
						nodeSeg.Add(nodeKey);
					}

					nodeKey.Value = value;
					this.Save();
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion void SetConfig(string section, string key, string value)

		/// <summary>
		/// A missing section or key throws on the Remove call, the exception is swallowed, and
		/// nothing is saved.
		/// </summary>
		public void DeleteConfig(string section, string key)
        {
			this.Reload();

			try
			{
				lock (_configureLock)
				{
					_configRoot.Element(section + "." + this.Source).Element("Key" + key).Remove();
					this.Save();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Checks for the section first and saves only when something was actually removed.
		/// </summary>
		public void DeleteConfig(string section)
        {
			this.Reload();

			try
			{
				lock (_configureLock)
				{
					if (_configRoot.Element(section + "." + this.Source) != null)
					{
						_configRoot.Element(section + "." + this.Source).Remove();
						this.Save();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// RemoveAll clears the key's existing children, text and attributes before the new element
		/// is added, so a key holds one XML child at a time.
		/// </summary>
		public void SetConfigXml(string section, string key, XElement value)
		{
			this.Reload();

			lock (_configureLock)
			{
				try
				{
					XElement nodeSeg = _configRoot.Element(section + "." + this.Source);
					if (nodeSeg == null)
					{
						nodeSeg = new XElement(section + "." + this.Source);
						_configRoot.Add(nodeSeg);
					}

					XElement nodeKey = nodeSeg.Element("Key" + key);
					if (nodeKey == null)
					{
						nodeKey = new XElement("Key" + key);
						nodeSeg.Add(nodeKey);
					}
					else
					{
						nodeKey.RemoveAll();
					}
					nodeKey.Add(value);
					this.Save();
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion public

		#region internal
		/// <summary>
		/// Builds the path as CommonApplicationData\&lt;CoreCommonDataPath2&gt;\Config.Common.dat,
		/// creates its folder if needed and loads the file; Reload runs this on every access.
		/// </summary>
		internal void Init()
		{
			_configFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GiftBoxCore.CoreCommonDataPath2, "Config." + this.Source + ".dat");

			if (!Directory.Exists(Path.GetDirectoryName(_configFilePath)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(_configFilePath));
			}

			Load();
		}

		internal void Reload()
		{
			lock (_configureLock)
			{
				this.Init();
			}
		}
		#endregion internal

		#region private
		#region void Load()
		/// <summary>
		/// If reading, decrypting or parsing fails, the current tree stays in place. An empty
		/// document with root "GiftBox.Common" is built only when no tree has been loaded yet.
		/// </summary>
		void Load()
		{
			try
			{
				if (File.Exists(_configFilePath))
				{
					byte[] encoded = File.ReadAllBytes(_configFilePath);
					string xmlContent = DecryptStringFromBytes_Aes(encoded);

					_xDocConfigure = XDocument.Parse(xmlContent);
					_configRoot = _xDocConfigure.Root;
				}
			}
			catch (Exception){ }

			if (_configRoot == null)
			{
				_xDocConfigure = new XDocument();
				_configRoot = new XElement("GiftBox." + this.Source);
				_xDocConfigure.Add(_configRoot);
			}
		}
		#endregion void Load()

		#region void Save()
		/// <summary>
		/// Write errors are swallowed, so after a failed save the in-memory tree holds the change
		/// but the file does not, and the next Reload brings back the file's contents.
		/// </summary>
		void Save()
		{
			try
			{
				var encoded = EncryptStringToBytes_Aes(_xDocConfigure.ToString());
				File.WriteAllBytes(_configFilePath, encoded);
			}
			catch (Exception)
			{
			}
		}
		#endregion void Save()

		#region crypt
		/// <summary>
		/// The IV comes from the UTF-8 bytes of the BIOS serial number read over WMI: the first 16
		/// bytes, or the bytes repeated to fill 16 (a serial "ABC" gives ABCABC... ending in A).
		/// The 32-byte key takes IV bytes 0-14, then the whole IV again at bytes 15-30, and byte 31
		/// keeps its initial value. Empty or null plaintext throws.
		/// </summary>
		byte[] EncryptStringToBytes_Aes(string plainText)
		{
			if (plainText == null || plainText.Length <= 0)
				throw new ArgumentNullException("plainText");

			byte[] encrypted;

			using (Aes aesAlg = Aes.Create())
			{
				aesAlg.IV = new byte[16];
				aesAlg.Key = new byte[32];

				string biosGuid = string.Empty;
				try
				{
					using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
					{
						foreach (ManagementObject queryObj in searcher.Get())
						{
							foreach (PropertyData item in queryObj.Properties)
							{
								// If the query returns several objects or properties, the last
								// value read is the one used.
								biosGuid = item.Value.ToString();
							}
						}
					}
				}
				catch (Exception) { }


				byte[] uuid = Encoding.UTF8.GetBytes(biosGuid);
				if (uuid.Length >= 16)
				{
					Array.Copy(uuid, aesAlg.IV, 16);
				}
				else if (uuid.Length > 0)
				{
					for (int i = 0; i < 16; i++)
					{
						aesAlg.IV[i] = uuid[i % uuid.Length];
					}
				}

				Array.Copy(aesAlg.IV, aesAlg.Key, 16);
				Array.Copy(aesAlg.IV, 0, aesAlg.Key, 15, 16);

				ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

				using (MemoryStream msEncrypt = new MemoryStream())
				{
					using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
						{
							swEncrypt.Write(plainText);
						}
						// Disposing the StreamWriter closes the CryptoStream, which writes the
						// final padded block, so the array is taken only after that inner using
						// has ended.
						encrypted = msEncrypt.ToArray();
					}
				}
			}

			return encrypted;
		}

		/// <summary>
		/// Rebuilds the key and IV from the same WMI query as encryption, so a file decrypts only
		/// where the same serial is reported; otherwise reading throws and Load keeps its fallback
		/// tree.
		/// </summary>
		string DecryptStringFromBytes_Aes(byte[] cipherText)
		{
			if (cipherText == null || cipherText.Length == 0)
				throw new ArgumentNullException("cipherText");

			string plaintext = null;

			using (Aes aesAlg = Aes.Create())
			{
				aesAlg.IV = new byte[16];
				aesAlg.Key = new byte[32];

				string biosGuid = string.Empty;
				try
				{
					using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
					{
						foreach (ManagementObject queryObj in searcher.Get())
						{
							foreach (PropertyData item in queryObj.Properties)
							{
								biosGuid = item.Value.ToString();
							}
						}
					}
				}
				catch (Exception) { }

				byte[] uuid = Encoding.UTF8.GetBytes(biosGuid);
				if (uuid.Length >= 16)
				{
					Array.Copy(uuid, aesAlg.IV, 16);
				}
				else if (uuid.Length > 0)
				{
					for (int i = 0; i < 16; i++)
					{
						aesAlg.IV[i] = uuid[i % uuid.Length];
					}
				}

				Array.Copy(aesAlg.IV, aesAlg.Key, 16);
				Array.Copy(aesAlg.IV, 0, aesAlg.Key, 15, 16);

				ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

				using (MemoryStream msDecrypt = new MemoryStream(cipherText))
				{
					using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader srDecrypt = new StreamReader(csDecrypt))
						{
							plaintext = srDecrypt.ReadToEnd();
						}
					}
				}
			}

			return plaintext;
		}
		#endregion crypt
		#endregion private
	}
}
