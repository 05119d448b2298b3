
/*
 * Records one command exchange as four strings (time, destination, sent text and received text),
 * all set by the constructor.
 */
namespace LorviZa.Models
{
    public class CommandControlLogModel
    {
        /// <summary>
        /// The null! initializers only quiet nullable-reference warnings; the constructor
        /// overwrites all four with its arguments.
        /// </summary>
        public string Time { get; set; } = null!;
        public string Destnation { get; set; } = null!;
        public string Send { get; set; } = null!;
        public string Receive { get;set; } = null!;

        public CommandControlLogModel(string time, string dest, string send, string receive)
        {
            this.Time = time;
            this.Destnation = dest;
            this.Send = send;
            this.Receive = receive;
        }
    }
}
