namespace AlnoZa.Controls
{
    /// <summary>
    /// What the user did on a row of a <see cref="Dl2View"/>; carried by
    /// <see cref="Dl2View.RowActionEventArgs"/>.
    /// </summary>
    public enum ListItemActionType
    {
        Click,
        MouseRightButtonClicked,
        ComboIndexChanged,
        SelectedStateChanged,
        CheckClicked,
        DoubleClick,
        DoubleClickCtrl,
        TitleChanged,
        RemoveButtonClicked,
        StartButtonClicked,
        PauseButtonClicked,
        StopButtonClicked,
        FormatButtonClicked,
        LearnMoreButtonClicked,
        OutputFolderButtonClicked,
        PlayButtonClicked,
        CancelOpeningClick
    }
}
