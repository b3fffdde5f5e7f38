namespace Zentavio.UiWiz.Common
{
    /// <summary>Receives log lines, such as the installer log of a custom action.</summary>
    public interface ILogger
    {
        void log(string text);
    }
}
