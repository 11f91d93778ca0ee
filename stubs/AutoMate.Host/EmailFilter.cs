// Stand-in for the host's construct library (AutoMate.Constructs.v11): only the email filter that
// the trigger's editor keeps.
namespace AutoMate.Constructs.v11
{
    /// <summary>
    /// One condition of an email trigger: the field tested, the operator and the value.
    /// </summary>
    public class EmailFilter
    {
        public string FieldName { get; set; }

        public string Operator { get; set; }

        public string FieldValue { get; set; }
    }
}
