/*
 * Holds an edit mode, a view mode and a list-name flag; the modes start at their enums' zero value
 * and the flag starts false.
 */
using LorviZa.Model;
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class ViewSettingObject
    {
        private EditModeType _editMode;

        private ViewModeType _viewMode;

        private bool _showListName ;

        public EditModeType EditMode { get => _editMode; set => _editMode = value; }
        public ViewModeType ViewMode { get => _viewMode; set => _viewMode = value; }
        public bool ShowListName { get => _showListName ; set => _showListName  = value; }
    }
}
