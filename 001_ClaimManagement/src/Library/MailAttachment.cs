namespace Claim_Management.Library
{
    /// <summary>
    /// A file to send with an e-mail, held as bytes. An empty Path marks an attachment held only
    /// in memory (the survey report).
    /// </summary>
    public class MailAttachment
    {
        public MailAttachment(byte[] data, string filename, string path)
        {
            DataByte = data;
            Filename = filename;
            Path = path;
        }

        public byte[] DataByte { get; set; }

        public string Filename { get; set; }

        public string Path { get; set; }
    }
}
