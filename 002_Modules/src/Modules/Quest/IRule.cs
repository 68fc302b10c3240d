namespace Modules.Quest
{
    /// <summary>
    /// Marks a quest rule component, such as the per-difficulty rules of an adventure setup.
    /// Nothing is read through it.
    /// </summary>
    public interface IRule
    {
    }
}
