/*
 * Converts strings to and from Base64 over their UTF-8 bytes, and applies a repeating-key XOR to
 * each character, where decryption is the same operation as encryption.
 */
using System;
using System.Text;

namespace GarneVio.DomainObjects.MapDrives.Encriptor
{
	using System.Runtime.InteropServices;

	[ComVisible(false)]
	public sealed class Encriptor
	{

		/// <summary>
		/// Encodes a string as Base64
		/// </summary>
		[ComVisible(false)]
		public static string EncodeTo64(string toEncode)
		{
			byte[] toEncodeAsBytes
			  = System.Text.Encoding.UTF8.GetBytes(toEncode);
			return System.Convert.ToBase64String(toEncodeAsBytes);
		}

		/// <summary>
		/// Decodes a Base64 string
		/// </summary>
		[ComVisible(false)]
		public static string DecodeFrom64(string encodedData)
		{
			byte[] encodedDataAsBytes
				= System.Convert.FromBase64String(encodedData);
			return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
		}

		/// <summary>
		/// Simple encription of a string
		/// </summary>
		[ComVisible(false)]
		public static string XOREncript(string message, string key)
		{
			var ret = new StringBuilder(message.Length);
			int j = 0;

			char[] messageChars = message.ToCharArray();

			for (int i = 0; i < messageChars.Length; i++)
			{
				int ch1 = messageChars[i];
				// The key index wraps to 0 after the last key character, so the key repeats over
				// the message; an empty key throws here for any non-empty message.
				int ch2 = key[j++];
				int ch = ch1;

				// A character equal to its key character is kept instead of becoming zero.
				// Example: message AB with key A gives A then (char)0x03, and applying it again
				// gives AB back.
				if (ch1 != ch2)
				{
					ch = ch1 ^ ch2;
				}

				ret.Append((char)ch);

				if (j >= key.Length)
					j = 0;
			}

			return ret.ToString();
		}

		/// <summary>
		/// Simple decription of a string
		/// </summary>
		[ComVisible(false)]
		public static string XORDecript(string message, string key)
		{
			return XOREncript(message, key);
		}
	}
}
