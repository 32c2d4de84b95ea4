using XMoveData;

namespace ProgramLib
{
    /// <summary>
    /// Contract for every program ProgramManager lists. Implementations need a public parameterless
    /// constructor because they are created with Activator; a program that is a Control is shown
    /// in ProgramManager's lower panel.
    /// </summary>
    public interface IProgram
    {
        NodeListClass thisNodeListClass { get; set; }
        string PublicName { get; }

        void ConfigNodeWorkMode();
        void ProgramProcess();
        void CloseProgram();
    }
}
