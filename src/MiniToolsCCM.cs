using System;
using System.Collections;
using System.IO;
using System.Reflection;
using ScriptPortal.Vegas;

public class MiniToolsCCM : ICustomCommandModule
{
    public Vegas vegas = null;
    public void InitializeModule(Vegas vegasInstance)
    {
        vegas = vegasInstance;
        CCM.MenuItemName = "VEGAS Minitools";
        CCM.DisplayName = "VEGAS Minitools";

        // Imposta l'icona
        try
        {
            // Icon lookup failure is swallowed so the command still registers without an icon.
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            CCM.IconFile = Path.Combine(dir, "VEGASMinitools.png");
        }
        catch
        {
            // Ignora errori dell'icona
        }
    }
    public ICollection GetCustomCommands()
    {
        // Handlers are attached here, so calling GetCustomCommands more than once would subscribe
        // them again.
        CCM.MenuPopup += new EventHandler(this.HandlePICmdMenuPopup);
        CCM.Invoked += new EventHandler(this.HandlePICmdInvoked);
        return new CustomCommand[] { CCM };
    }
    void HandlePICmdMenuPopup(object sender, EventArgs args)
    {
        // Checked mirrors whether a dock view named "MiniToolsInternal" is currently loaded; this
        // string must match the name MiniToolsDock passes to its base constructor.
        CCM.Checked = vegas.FindDockView("MiniToolsInternal");
    }
    void HandlePICmdInvoked(object sender, EventArgs args)
    {
        // An open panel is brought to the front; otherwise a fresh dock is built. AutoLoadCommand
        // ties it back to this menu command so the saved panel state can reopen it.
        if (vegas.ActivateDockView("MiniToolsInternal")) return;
        var toolsDock = new VEGASMinitools.MiniToolsDock(vegas);
        toolsDock.AutoLoadCommand = CCM;
        toolsDock.PersistDockWindowState = true;
        vegas.LoadDockView(toolsDock);
    }

    private readonly CustomCommand CCM = new CustomCommand(
    CommandCategory.Miscellaneous,
    "MiniTools by pelneTo");
}
