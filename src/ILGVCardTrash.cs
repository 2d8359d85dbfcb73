/// <summary>
/// Trash area contract whose only member is clean, taking no arguments.
/// </summary>
public interface ILGVCardTrash {
    void clean();
}
