using AutoMate.Utilities.UI.Attributes;

namespace AutoMate.Triggers.Email.Enums
{
    /// <summary>
    /// The fields of a message that a filter can test. A filter stores the member's name; the
    /// editor shows its label.
    /// </summary>
    public enum EmailFilterField
    {
        [EnumMarkup("Sender")]
        Sender,
        [EnumMarkup("Recipients")]
        Recipients,
        [EnumMarkup("Subject")]
        Subject,
        [EnumMarkup("Body")]
        Body,
        [EnumMarkup("Attachment Size")]
        AttachmentSize,
        [EnumMarkup("Attachment Count")]
        AttachmentCount,
        [EnumMarkup("Date")]
        Date,
        [EnumMarkup("Time")]
        Time
    }
}
