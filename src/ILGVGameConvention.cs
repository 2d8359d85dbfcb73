/*
 * Holds an LGAGame adapter and declares show, hide, destroy and two create forms.
 */
using SELSALIO.Game;

public interface ILGVGameConvention {
    LGAGame m_adapter { get; set; }
    void showConvention();
    void hide();
    void destroy();
    void create();
    void create(object context);
}
