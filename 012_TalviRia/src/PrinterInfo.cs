/*
 * Names one printer and its port, both fixed at construction.
 */
namespace TalviRia
{
    public class PrinterInfo
    {
        public PrinterInfo(string name, string port)
        {
            this.Name = name;
            this.Port = port;
        }

        public string Name { get; private set; }
        public string Port { get; private set; }
    }
}
