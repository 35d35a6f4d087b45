/*
 * Turns strings into Base64 after XOR-ing their UTF-8 bytes with a repeating key, and reverses
 * this. The key is either the random per-run Key or a caller-supplied string. XOR applied twice
 * with the same key restores the input, so one Encode routine serves both directions.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class B64X
	{
		/// <summary>
		/// A new 16-byte value each run, so text from Encode can be read back by Decode only in the
		/// same run.
		/// </summary>
		public static byte[] Key = System.Guid.NewGuid().ToByteArray();

		public static string Encode(string value){
			return System.Convert.ToBase64String(Encode(System.Text.Encoding.UTF8.GetBytes(value), Key));
		}
	
		public static string Decode(string value){
			return System.Text.Encoding.UTF8.GetString(Encode(System.Convert.FromBase64String(value), Key));
		}
	
		public static string Encrypt(string value, string key){
					return System.Convert.ToBase64String(Encode(System.Text.Encoding.UTF8.GetBytes(value), System.Text.Encoding.UTF8.GetBytes(key)));
		}
	
		public static string Decrypt(string value, string key){
			return System.Text.Encoding.UTF8.GetString(Encode(System.Convert.FromBase64String(value), System.Text.Encoding.UTF8.GetBytes(key)));
		}
	
		//oldie but goodie
		private static byte[] Encode(byte[] bytes, byte[] key){
			int j = 0;
			// The key index wraps, so with a 3-byte key the fourth byte uses key[0] again; the
			// input array is changed in place and returned.
			for (int i = 0; i < bytes.Length; i++){
				bytes[i] ^= key[j];
				if (++j == key.Length) j = 0;
			}
			return bytes;
		}
	}
}
