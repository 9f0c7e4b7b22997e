/*
 * A setting by name whose BankId ties it to one bank or, when null, to all.
 */
namespace Common.DbPropertyLayer
{
    public class ConfParameter
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public long? BankId { get; set; }
    }
}
