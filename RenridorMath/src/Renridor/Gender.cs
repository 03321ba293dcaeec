/*
 * Gender codes start at one, so zero is not a member.
 */
namespace Renridor
{
    public enum Gender : ulong
    {
        Male = 1,
        Female = 2
    }
}
