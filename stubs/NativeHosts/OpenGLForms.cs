// Stand-in for the OpenGL forms of the CAD program (OGLHost.dll): the window message the main window
// answers for its render views.
public static class OpenGLForms
{
    public const int WM_MOUSEACTIVATE = 0x0021;
}
