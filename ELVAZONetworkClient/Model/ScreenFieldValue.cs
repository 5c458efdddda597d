/*
 * Pairs a raw field value with a readable description.
 */
namespace ELVAZO.NetworkClient.Model
{
    public class ScreenFieldValue
    {
        public string Value { get; set; }
        public string Description { get; set; }

        public ScreenFieldValue()
        {
            
        }

        public ScreenFieldValue(string value, string description)
        {
            Value = value;
            Description = description;
        }

        /// <summary>
        /// Returns the description rather than the value, so anything that formats this object
        /// through ToString shows the readable text; it returns null if Description was never set.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }

    }
}
