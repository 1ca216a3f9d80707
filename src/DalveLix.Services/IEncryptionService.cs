namespace DalveLix.Services
{
	public interface IEncryptionService
	{
		/// <summary>
		/// Encrypt is the counterpart of Decrypt, and both work on plain strings.
		/// </summary>
		string Encrypt(string toEncrypt);

		/// <summary>
		/// Decrypts the specified Cryptic string
		/// </summary>
		/// <param name="toDecrypt">Encrypted string</param>
		string Decrypt(string toDecrypt);
	}
}
