using System;
using System.Text;
using System.Security.Cryptography;

namespace pwrd {
	/// <summary>
	/// Base class for password storage
	/// </summary>
	public class pswrd {

		#region Public interface

		/// <summary>
		/// Constructor
		/// </summary>
		public pswrd () {
			m_hash = new byte[0];
		}

		/// <summary>
		/// Constructor from saved data
		/// </summary>
		/// <param name="hash">Saved hash</param>
		public pswrd (byte[] hash) {
			m_hash = (byte[])hash.Clone();
		}

		/// <summary>
		/// Constructor from saved data
		/// </summary>
		/// <param name="hash">Saved hash</param>
		public pswrd (string hash) {
			m_hash = Convert.FromBase64String(hash);
		}

		/// <summary>
		/// Constructor for new password
		/// </summary>
		/// <param name="ctxt">Normal password</param>
		public pswrd (char[] ctxt) {
			m_hash = HashPassword(ctxt);
		}


		/// <summary>
		/// Gets the hashed password value
		/// </summary>
		public string Hash {
			get {
				return Convert.ToBase64String(m_hash);
			}
		}

		/// <summary>
		/// Gets the hashed password value
		/// </summary>
		public byte[] RawHash {
			get {
				return (byte[])m_hash.Clone();
			}
		}


		/// <summary>
		/// Verifies the password
		/// </summary>
		/// <param name="ctxt">A password guess</param>
		/// <returns>Whether the guess matches the password</returns>
		public virtual bool Verify (char[] ctxt) {
			byte[] test = HashPassword(ctxt);
			if (test.Length == m_hash.Length) {
				for (int i=0; i < test.Length; ++i) {
					if (test[i] != m_hash[i]) {
						return false;
					}
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// Generates a random password
		/// </summary>
		/// <returns>The new password</returns>
		public static char[] Generate () {
			char[] chars = new char[12]; // pad % 3
			byte[] bytes = GenerateRandom(9); // = chars * 3 / 4
			Convert.ToBase64CharArray(bytes, 0, bytes.Length,
			                          chars, 0);
			Array.Clear(bytes, 0, bytes.Length);
			return chars;
		}

		#endregion

		#region Protected members

		/// <summary>
		/// Generates random data
		/// </summary>
		/// <param name="size">Size of data</param>
		/// <returns>Random data</returns>
		protected static byte[] GenerateRandom (int size) {
			byte[] ret = new byte[size];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
				rng.GetBytes(ret);
			}
			return ret;
		}

		/// <summary>
		/// Hashes a password
		/// </summary>
		/// <param name="ctxt">The password</param>
		/// <returns>The hashed password</returns>
		protected virtual byte[] HashPassword (char[] ctxt) {
			Encoding enc = Encoding.Unicode;
			byte[] ret;
			byte[] raw = new byte[ctxt.Length*2];
			try {
				enc.GetBytes(ctxt, 0, ctxt.Length, raw, 0);
				using (HashAlgorithm h = new SHA256Managed()) {
					ret = h.ComputeHash(raw, 0, raw.Length);
				}
			} finally {
				Array.Clear(raw, 0, raw.Length);
			}
			return ret;
		}


		/// <summary>
		/// Gets and sets the hashed password value
		/// </summary>
		protected byte[] m_hash;
		
		#endregion
		
	}
}
