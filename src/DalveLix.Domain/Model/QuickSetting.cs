/*
 * Pairs a QuickSettingsType key with a string value in a record that has an Id.
 */
namespace DalveLix.Domain.Model
{
    public class QuickSetting : IHaveId
    {
        public int Id { get; set; }
        public QuickSettingsType KeyType { get; set; }
        public string Value { get; set; }
    }

    public enum QuickSettingsType
    {
        /// <summary>
        /// Na is 0, so an unset KeyType reads as Na.
        /// </summary>
        Na = 0,
        MenuVersion = 1,
        LastPaymentMode = 2,
        Username = 3,
        Password = 4,
        UserPic = 5,
        EncryptionKey = 6
    }
}
