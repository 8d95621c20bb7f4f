/*
 * A single output column: a UUID that fixes its position, plus its current text.
 */
namespace Privotec.Cbas
{
    public class CbasField
    {
        public CbasField(int id)
        {
            UUID = id;
        }
        public int UUID { get; set; }

        public string Value { get; set; } = string.Empty;
    }
}
