/*
 * Extends the generic TEF response with an integer command, an integer type and a raw byte buffer,
 * and starts each instance as successful with no interaction pending.
 */
namespace RalsaZo.Library.TEF.Models.Sitef
{
    public class SitefResponse : TEFResponse
    {
        public int Command { get; set; }
        public int Type { get; set; }
        public byte[] Buffer { get; set; }
        public SitefResponse()
        {
            this.Success = true;
            this.InteractionType = TEFInteractionType.None;
            this.Command = 0;
            this.Type = 0;
            this.InputOptions = new TEFInputOptions();

            // Each new instance allocates a fresh zeroed buffer of 20001 bytes.
            Buffer = new byte[20000 + 1];
        }
    }
}
