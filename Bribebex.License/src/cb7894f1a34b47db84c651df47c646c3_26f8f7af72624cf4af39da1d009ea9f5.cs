/*
 * Keeps license data in files as XML-serialized, AES-encrypted bytes, and offers hashing and
 * string, XML-document and file encryption helpers. License.Save serializes the object to XML in
 * memory, passes the bytes to LicenseHelper.AESEncrypt and writes the result. License.Load
 * reverses this through AESDecrypt, so both must use the same key and IV. The Plugins table
 * survives the XML round trip because SerializableHashtable writes its entries itself. The helper
 * pairs must be matched: a file or string encrypted by one key setup only decrypts with the
 * matching method.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace Bribebex.License
{
	/// <summary>
	/// Each field has a public get/set property, which XmlSerializer needs in order to write and
	/// read it.
	/// </summary>
	public class License
	{
		private string companyName;
		private int validDate;
		private string accounts;
		private SerializableHashtable plugins;
		private string root;
		public string CompanyName
		{
			get
			{
				return companyName;
			}
			set
			{
				companyName = value;
			}
		}
		public int ValidDate
		{
			get
			{
				return validDate;
			}
			set
			{
				validDate = value;
			}
		}
		public string Accounts
		{
			get
			{
				return accounts;
			}
			set
			{
				accounts = value;
			}
		}
		public SerializableHashtable Plugins
		{
			get
			{
				return plugins;
			}
			set
			{
				plugins = value;
			}
		}
		public string Root
		{
			get
			{
				return root;
			}
			set
			{
				root = value;
			}
		}
		/// <summary>
		/// XmlSerializer calls this parameterless constructor during Load, so Plugins starts as an
		/// empty table rather than null.
		/// </summary>
		public License()
		{
			Plugins = new SerializableHashtable();
		}
		/// <summary>
		/// Reads the whole file into memory, decrypts it, then deserializes it. An unreadable file
		/// or wrong padding throws, and no License is returned.
		/// </summary>
		public static License Load(string fileName)
		{
			MemoryStream memoryStream = new MemoryStream(LicenseHelper.AESDecrypt(File.ReadAllBytes(fileName)));
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(License));
			License result = xmlSerializer.Deserialize(memoryStream) as License;
			memoryStream.Close();
			return result;
		}
		/// <summary>
		/// FileMode.Create truncates an existing file, so a Save fully replaces the previous
		/// contents.
		/// </summary>
		public void Save(string fileName)
		{
			MemoryStream memoryStream = new MemoryStream();
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(License));
			// Serializes into memory first so that the whole XML text can be encrypted in one
			// TransformFinalBlock call.
			xmlSerializer.Serialize(memoryStream, this);
			byte[] buffer = memoryStream.ToArray();
			memoryStream.Close();
			byte[] buffer2 = LicenseHelper.AESEncrypt(buffer);
			FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
			fileStream.Write(buffer2, 0, buffer2.Length);
			fileStream.Close();
		}
	}
	public class LicenseHelper
	{
		/// <summary>
		/// Hashes the file as a stream and returns the 16-byte digest as 32 lowercase hex
		/// characters. The file is opened with FileShare.Read, so other readers can keep it open at
		/// the same time.
		/// </summary>
		public static string MD5(string fileName)
		{
			FileStream inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] array = mD5CryptoServiceProvider.ComputeHash(inputStream);
			mD5CryptoServiceProvider.Dispose();
			inputStream.Close();
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				// The "x2" format pads each byte to two hex digits, so 0x0A becomes "0a" and not
				// "a".
				stringBuilder.Append(array[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Uses CBC with PKCS7 padding, so the output is rounded up to the next 16-byte block. A
		/// 20-byte input gives 32 bytes, and a 16-byte input also gives 32, because a full block of
		/// padding is added.
		/// </summary>
		public static byte[] AESEncrypt(byte[] input)
		{
			AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider();
			aesCryptoServiceProvider.Mode = CipherMode.CBC;
			aesCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			byte[] bytes = Encoding.UTF8.GetBytes("12345678");
			byte[] bytes2 = Encoding.UTF8.GetBytes("1234567812345678");
			ICryptoTransform transform = aesCryptoServiceProvider.CreateEncryptor(bytes, bytes2);
			byte[] result = transform.TransformFinalBlock(input, 0, input.Length);
			transform.Dispose();
			aesCryptoServiceProvider.Dispose();
			return result;
		}
		/// <summary>
		/// Differs from AESEncrypt only in its key, which is the MD5 digest of a fixed string. That
		/// digest is always 16 bytes, which is a valid AES-128 key.
		/// </summary>
		public static byte[] AESEncryptUseSSLKey(byte[] input)
		{
			AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider();
			aesCryptoServiceProvider.Mode = CipherMode.CBC;
			aesCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] bytes = mD5CryptoServiceProvider.ComputeHash(Encoding.UTF8.GetBytes("cuntianxiawuchou"));
			byte[] bytes2 = Encoding.UTF8.GetBytes("1234567812345678");
			ICryptoTransform transform = aesCryptoServiceProvider.CreateEncryptor(bytes, bytes2);
			byte[] result = transform.TransformFinalBlock(input, 0, input.Length);
			transform.Dispose();
			aesCryptoServiceProvider.Dispose();
			return result;
		}
		/// <summary>
		/// Must be given bytes from AESEncrypt, because only the same key and IV strip the PKCS7
		/// padding correctly. Other input throws CryptographicException.
		/// </summary>
		public static byte[] AESDecrypt(byte[] input)
		{
			AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider();
			aesCryptoServiceProvider.Mode = CipherMode.CBC;
			aesCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			byte[] bytes = Encoding.UTF8.GetBytes("12345678");
			byte[] bytes2 = Encoding.UTF8.GetBytes("1234567812345678");
			ICryptoTransform transform = aesCryptoServiceProvider.CreateDecryptor(bytes, bytes2);
			byte[] result = transform.TransformFinalBlock(input, 0, input.Length);
			transform.Dispose();
			aesCryptoServiceProvider.Dispose();
			return result;
		}
		/// <summary>
		/// Counterpart of AESEncryptUseSSLKey, building the same MD5-derived key and the same IV.
		/// </summary>
		public static byte[] AESDecryptUserSSLKey(byte[] input)
		{
			AesCryptoServiceProvider aesCryptoServiceProvider = new AesCryptoServiceProvider();
			aesCryptoServiceProvider.Mode = CipherMode.CBC;
			aesCryptoServiceProvider.Padding = PaddingMode.PKCS7;
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] bytes = mD5CryptoServiceProvider.ComputeHash(Encoding.UTF8.GetBytes("cuntianxiawuchou"));
			byte[] bytes2 = Encoding.UTF8.GetBytes("1234567812345678");
			ICryptoTransform transform = aesCryptoServiceProvider.CreateDecryptor(bytes, bytes2);
			byte[] result = transform.TransformFinalBlock(input, 0, input.Length);
			transform.Dispose();
			aesCryptoServiceProvider.Dispose();
			return result;
		}
		public static XmlDocument AESEncryptSystemConfig(string path)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// Setting XmlResolver to null stops Load from resolving external DTDs or entities
			// referenced by the file.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(path);
			return AESEncryptSystemConfig(xmlDocument);
		}
		/// <summary>
		/// Encrypts the whole root element and swaps it for an EncryptedData element in the same
		/// document, so the caller's doc is changed in place and returned.
		/// </summary>
		public static XmlDocument AESEncryptSystemConfig(XmlDocument doc)
		{
			byte[] bytes = Encoding.UTF8.GetBytes("12345678");
			byte[] bytes2 = Encoding.UTF8.GetBytes("1234567812345678");
			SymmetricAlgorithm algorithm = new RijndaelManaged
			{
				Key = bytes,
				IV = bytes2
			};
			EncryptedXml encryptedXml = new EncryptedXml(doc);
			XmlElement documentElement = doc.DocumentElement;
			// Passing false encrypts the element itself, tags included, not just its content. This
			// is why ReplaceElement below also passes false.
			byte[] cipherValue = encryptedXml.EncryptData(documentElement, algorithm, false);
			EncryptedData encryptedData = new EncryptedData();
			encryptedData.Type = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			// Because algorithm is always a RijndaelManaged, only the Rijndael branch can run. If
			// KeySize matches none of 128, 192 or 256, EncryptionMethod stays unset.
			if (algorithm is TripleDES)
			{
				encryptedData.EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmldsig-more#rsa-SHA1");
			}
			else if (algorithm is DES)
			{
				encryptedData.EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#ripemd160");
			}
			else if (algorithm is Rijndael)
			{
				if (algorithm.KeySize == 128)
				{
					encryptedData.EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#sha256");
				}
				else if (algorithm.KeySize == 192)
				{
					encryptedData.EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmlenc#sha256");
				}
				else if (algorithm.KeySize == 256)
				{
					encryptedData.EncryptionMethod = new EncryptionMethod("http://www.w3.org/2001/04/xmldsig-more#sha384");
				}
			}
			encryptedData.CipherData.CipherValue = cipherValue;
			EncryptedXml.ReplaceElement(documentElement, encryptedData, false);
			return doc;
		}
		/// <summary>
		/// Expects a root produced by AESEncryptSystemConfig. LoadXml throws if the root is not an
		/// EncryptedData element.
		/// </summary>
		public static XmlDocument AESDecryptSystemConfig(XmlDocument doc)
		{
			byte[] bytes = Encoding.UTF8.GetBytes("12345678");
			byte[] bytes2 = Encoding.UTF8.GetBytes("1234567812345678");
			SymmetricAlgorithm symAlg = new RijndaelManaged
			{
				Key = bytes,
				IV = bytes2
			};
			XmlElement documentElement = doc.DocumentElement;
			EncryptedData encryptedData = new EncryptedData();
			encryptedData.LoadXml(documentElement);
			EncryptedXml encryptedXml = new EncryptedXml();
			byte[] value = encryptedXml.DecryptData(encryptedData, symAlg);
			// ReplaceData parses the decrypted bytes as XML and puts the result in place of the
			// EncryptedData root, restoring the original element.
			encryptedXml.ReplaceData(documentElement, value);
			return doc;
		}
		/// <summary>
		/// Base64-decodes, then decrypts with the MD5-derived key. Malformed Base64 throws
		/// FormatException before any decryption happens.
		/// </summary>
		public static string Decrypt(string cipher)
		{
			byte[] input = LicenseHelper.AESDecryptUserSSLKey(Convert.FromBase64String(cipher));
			return Encoding.UTF8.GetString(input);
		}
		/// <summary>
		/// Encrypts the UTF-8 bytes and Base64-encodes the result, so Decrypt(Encrypt(s)) returns
		/// s.
		/// </summary>
		public static string Encrypt(string plain)
		{
			return Convert.ToBase64String(LicenseHelper.AESEncryptUseSSLKey(Encoding.UTF8.GetBytes(plain)));
		}
		/// <summary>
		/// Hashes the UTF-8 bytes of the text into the same 32-character lowercase hex format that
		/// MD5 uses for files.
		/// </summary>
		public static string GetMD5(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] array = mD5CryptoServiceProvider.ComputeHash(bytes);
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.Append(array[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
		public static string GetFileMD5(string fileName)
		{
			FileStream inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			MD5CryptoServiceProvider mD5CryptoServiceProvider = new MD5CryptoServiceProvider();
			byte[] array = mD5CryptoServiceProvider.ComputeHash(inputStream);
			inputStream.Close();
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.Append(array[i].ToString("x2"));
			}
			return stringBuilder.ToString();
		}
	}
	/// <summary>
	/// Hashtable itself cannot be handled by XmlSerializer. Implementing IXmlSerializable lets
	/// License.Plugins be written and read as a list of KeyValuePair elements.
	/// </summary>
	public class SerializableHashtable : Hashtable, IXmlSerializable
	{
		private XmlSerializer objectSerializer;
		public SerializableHashtable()
		{
			// A serializer built for object writes each key and value with its runtime type noted.
			// A type it does not know, such as an undeclared custom class, makes Serialize throw.
			objectSerializer = new XmlSerializer(typeof(object));
		}
		public XmlSchema GetSchema()
		{
			return null;
		}
		public void ReadXml(XmlReader reader)
		{
			// The empty flag must be read before Read(), because Read() moves the reader off the
			// wrapper element. An empty wrapper like <Plugins /> has no end tag to consume.
			bool isEmptyElement = reader.IsEmptyElement;
			reader.Read();
			if (isEmptyElement)
			{
				return;
			}
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				reader.ReadStartElement("KeyValuePair");
				reader.ReadStartElement("key");
				object obj = objectSerializer.Deserialize(reader);
				reader.ReadEndElement();
				reader.ReadStartElement("value");
				object obj2 = objectSerializer.Deserialize(reader);
				reader.ReadEndElement();
				// The indexer overwrites, so a key that appears twice keeps its last value.
				base[obj] = obj2;
				reader.ReadEndElement();
				// Skips whitespace, so the loop test sees either the next KeyValuePair or the
				// wrapper's end tag.
				reader.MoveToContent();
			}
			// Consumes the wrapper's end tag. Without it, the outer deserializer would be left in
			// the wrong position for the following License fields.
			reader.ReadEndElement();
		}
		/// <summary>
		/// The caller writes the wrapper element. Entries come out in hash-table order, not
		/// insertion order, and an empty table writes no children.
		/// </summary>
		public void WriteXml(XmlWriter writer)
		{
			ICollection keys = base.Keys;
			foreach (object current in keys)
			{
				writer.WriteStartElement("KeyValuePair");
				writer.WriteStartElement("key");
				objectSerializer.Serialize(writer, current);
				writer.WriteEndElement();
				writer.WriteStartElement("value");
				object value = base[current];
				objectSerializer.Serialize(writer, value);
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}
	}
}
