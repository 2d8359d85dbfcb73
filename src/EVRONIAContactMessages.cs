using SELSALIO.Modules.Chat;

/// <summary>
/// Contact message types a user sends about another user (relation and ignore changes).
/// </summary>
public static class EVRONIAContactMessages
{
    public enum User
    {
        setrel   = LGContactMessage.typeUserContactAdd,
        relset   = LGContactMessage.typeUserContactChange,
        remrel   = LGContactMessage.typeUserContactDel,
        ingset   = LGContactMessage.typeUserIgnoreAdd,
        uningset = LGContactMessage.typeUserIgnoreDel
    }
}
