/*
 * Flags that decide whether MainMenuPanel enables its resume and load buttons.
 */
using Core.Interface;

public class MainMenuPanelModel {

    public bool canResume;
    public bool canLoad;
}
