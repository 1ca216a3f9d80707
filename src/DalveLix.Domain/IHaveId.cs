/*
 * Marks types that carry a settable integer Id, such as JsonObjectRepoObj and QuickSetting.
 */
namespace DalveLix.Domain
{
    public interface IHaveId
    {
        int Id { get; set; }
    }
}
