/*
 * Describes one startup entry by name, description and the command it runs, all fixed at
 * construction.
 */
namespace TalviRia
{
    public class StartUpInfo
    {
        public StartUpInfo(string name, string description, string command)
        {
            this.Name = name;
            this.Description = description;
            this.Command = command;
        }

        public string Name { get; private set; }
        public string Description { get; private set; }
        public string Command { get; private set; }
    }
}
