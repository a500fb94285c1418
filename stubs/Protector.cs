// Stand-in for the protector that built the original binary: its two start-up calls (end of the
// CSIDecode2 constructor, GnssIonMp's static constructor) are not part of the program. They do
// nothing here: no decoding, no checks.
namespace BRANOVO
{
    public partial class CSIDecode2
    {
        static void VvCG9mxjS5hwJA3mIN5(object instance)
        {
        }
    }

    static class VwjxYi8hSBYYn5trQ5
    {
        public static class hVGpcgrmfeTuIQIfNA
        {
            public static void VCdjKUnzMkVx7()
            {
            }
        }
    }
}
