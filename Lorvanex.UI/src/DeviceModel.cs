/*
 * Names two device models, each pinned to an explicit integer value.
 */
namespace Lorvanex.UI
{
    public enum DeviceModel
    {
        FGM160 = 0,
        FGM260 = 1
    }
}
