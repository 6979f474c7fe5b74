/*
 * Describes one printer by id and name, with its IP address and port kept as strings.
 */
namespace EltaLix.Model
{
    public class MobilePrinter
    {
        public int MobilePrinterId { get; set; }
        public string? PrinterName { get; set; }
        public string? IPAddress { get; set; }
        public string? PortNumber { get; set; }
    }
}
