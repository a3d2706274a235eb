using System;
using System.Text;
using System.Security.Cryptography;

namespace pwrd {
	/// <summary>
	/// Salted password storage
	/// </summary>
	public sealed class pswrd2 : pswrd {
		
		#region Public interface

		/// <summary>
		/// Constructor
		/// </summary>
		public pswrd2 () {
			m_salt = new byte[0];
			m_hash = new byte[0];
		}

		/// <summary>
		/// Constructor from saved data
		/// </summary>
		/// <param name="salt">Saved salt</param>
		/// <param name="hash">Saved hash</param>
		public pswrd2 (byte[] salt, byte[] hash) {
			m_salt = (byte[])salt.Clone();
			m_hash = (byte[])hash.Clone();
		}

		/// <summary>
		/// Constructor from saved data
		/// </summary>
		/// <param name="salt">Saved salt</param>
		/// <param name="hash">Saved hash</param>
		public pswrd2 (string salt, string hash) {
			m_salt = Convert.FromBase64String(salt);
			m_hash = Convert.FromBase64String(hash);
		}

		/// <summary>
		/// Constructor for new password
		/// </summary>
		/// <param name="ctxt">Normal password</param>
		public pswrd2 (char[] ctxt) {
			m_salt = GenerateRandom(6);
			m_hash = HashPassword(ctxt);
		}


		/// <summary>
		/// Gets the salt
		/// </summary>
		public string Salt {
			get {
				return Convert.ToBase64String(m_salt);
			}
		}
		
		/// <summary>
		/// Gets the salt
		/// </summary>
		public byte[] RawSalt {
			get {
				return (byte[])m_salt.Clone();
			}
		}

		#endregion
		
		#region Protected interface

		/// <summary>
		/// Hashes a password
		/// </summary>
		/// <param name="ctxt">The password</param>
		/// <returns>The hashed password</returns>
		protected override byte[] HashPassword (char[] ctxt) {
			Encoding enc = Encoding.Unicode;
			byte[] ret;
			byte[] raw = new byte[m_salt.Length + ctxt.Length*2];
			try {
				Array.Copy(m_salt, 0, raw, 0, m_salt.Length);
				int added = enc.GetBytes(ctxt, 0, ctxt.Length, raw, m_salt.Length);
				using (HashAlgorithm h = new SHA256Managed()) {
					ret = h.ComputeHash(raw, 0, m_salt.Length+added);
				}
			} finally {
				Array.Clear(raw, 0, raw.Length);
			}
			return ret;
		}


		/// <summary>
		/// The password salt
		/// </summary>
		private byte[] m_salt;

		#endregion
	}
}
