namespace GuiElements.ApplicationModels
{
    public static class LayoutObjectsIdLedger
    {
    }
}
