/*
 * Base for table-style title windows whose XAML holds numbered Canvas pairs named CellPlace_n_A
 * and CellPlace_n_B. LoadCellPlaces must run first: it finds the canvases and creates one
 * CellWindowBase per canvas. After that, cell XAML is loaded into the cells and each resulting
 * control is added to its matching canvas. Column A sets the cell count and supplies the text
 * block and image names, and the parameter and visibility setters ignore out-of-range indexes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TitlePluginsInterfaces
{
    public abstract class TableWindowBase : TitleWindowBase
    {
        /// <summary>
        /// Numbering starts at 1, so the first cell's canvases are CellPlace_1_A and CellPlace_1_B.
        /// </summary>
        public static readonly string s_cellPlaceATemplate = "CellPlace_{0}_A";
        public static readonly string s_cellPlaceBTemplate = "CellPlace_{0}_B";

        /// <summary>
        /// Index i of each window array belongs to index i of its canvas array; all four arrays
        /// stay null until LoadCellPlaces finds at least one cell.
        /// </summary>
        protected CellWindowBase[] _cellWindowsA;
        protected Canvas[] _cellPlacesA;
        
        protected CellWindowBase[] _cellWindowsB;
        protected Canvas[] _cellPlacesB;

        public int CellsCount
        {
            // Counts column A only. LoadCellPlaces throws if column B differs, so the B setters
            // rely on the same bound.
            get { return _cellWindowsA != null ? _cellWindowsA.Length : 0; }
        }

        public void GetCellTextBlocksNames(List<string> textBlocks)
        {
            // The names come from cell 0 of column A alone; if anything in that chain is missing,
            // the list is returned untouched rather than cleared.
            if (textBlocks == null || _cellWindowsA == null || _cellWindowsA.Length == 0 
                || _cellWindowsA[0] == null || _cellWindowsA[0].TextBlocks == null)
            {
                return;
            }

            textBlocks.Clear();

            foreach (string textName in _cellWindowsA[0].TextBlocks.Keys)
            {
                if (!textBlocks.Contains(textName))
                {
                    textBlocks.Add(textName);
                }
            }
        }

        public void GetCellImagesNames(List<string> imagesNames)
        {
            if (imagesNames == null || _cellWindowsA == null || _cellWindowsA.Length == 0 
                || _cellWindowsA[0] == null || _cellWindowsA[0].Images == null)
            {
                return;
            }

            imagesNames.Clear();

            foreach (string imgName in _cellWindowsA[0].Images.Keys)
            {
                if (!imagesNames.Contains(imgName))
                {
                    imagesNames.Add(imgName);
                }
            }
        }


        public void SetCellAParams(int cellNum, Dictionary<string, string> parameters)
        {
            // A bad index or an empty parameter set is ignored without error.
            if (cellNum < 0 || cellNum >= CellsCount || parameters == null || parameters.Count == 0)
            {
                return;
            }
            
            _cellWindowsA[cellNum].SetSeveralParams(parameters);
        }

        public void SetCellBParams(int cellNum, Dictionary<string, string> parameters)
        {
            if (cellNum < 0 || cellNum >= CellsCount || parameters == null || parameters.Count == 0)
            {
                return;
            }

            _cellWindowsB[cellNum].SetSeveralParams(parameters);
        }

        public void SetVisibilityCellB(int cellNum, Visibility visibility)
        {
            if (cellNum < 0 || cellNum >= CellsCount)
            {
                return;
            }

            _cellWindowsB[cellNum].SetVisibility(visibility);
        }

        public void SetVisibilityCellA(int cellNum, Visibility visibility)
        {
            if (cellNum < 0 || cellNum >= CellsCount)
            {
                return;
            }

            _cellWindowsA[cellNum].SetVisibility(visibility);
        }

        /// <summary>
        /// Unlike the setters, this overload checks no bounds and loads column A only, so
        /// LoadCellPlaces must have run and cellNum must be in range.
        /// </summary>
        public void LoadCellXaml(int cellNum, string fileName)
        {
            _cellWindowsA[cellNum].LoadXaml(fileName);
            UserControl ctrl;
            _cellWindowsA[cellNum].GetUserControl(out ctrl);
            if (ctrl != null)
            {
                _cellPlacesA[cellNum].Children.Add(ctrl);
            }
        }

        /// <summary>
        /// Every cell in both columns loads the same file; both arrays must exist, which needs at
        /// least one cell to have been found.
        /// </summary>
        public void LoadCellXaml(string fileName)
        {
            LoadCellXamlInternal(fileName, _cellPlacesA, _cellWindowsA);
            LoadCellXamlInternal(fileName, _cellPlacesB, _cellWindowsB);
        }

        private void LoadCellXamlInternal(string fileName, Canvas[] cellPlaces, CellWindowBase[] cellWindows)
        {
            for (int i = 0; i < cellWindows.Length; i++)
            {
                cellWindows[i].LoadXaml(fileName);

                UserControl ctrl;
                cellWindows[i].GetUserControl(out ctrl);
                if (ctrl != null)
                {
                    cellPlaces[i].Children.Add(ctrl);
                }
            }
        }

        public void LoadCellPlaces(UserControl ctrl)
        {
            LoadCellPlacesInternal(ctrl, s_cellPlaceATemplate, out _cellPlacesA, out _cellWindowsA );
            LoadCellPlacesInternal(ctrl, s_cellPlaceBTemplate, out _cellPlacesB, out _cellWindowsB);
            
            // The columns must pair up, so three A canvases with two B canvases throws.
            if (_cellPlacesA.Length != _cellPlacesB.Length)
            {
                throw new System.InvalidOperationException("Number of '_A' elements not equal to number of '_B' ones.");
            }
        }

        private void LoadCellPlacesInternal(UserControl ctrl, string cellPlaceTemplate, out Canvas[] cellPlaces, out CellWindowBase[] cellWindows)
        {
            cellPlaces = null;
            cellWindows = null;

            int cellCounter = 0;
            // Counting stops at the first missing number, so with CellPlace_1_A, CellPlace_2_A and
            // CellPlace_4_A only two cells are found.
            while (ctrl.FindName(string.Format(cellPlaceTemplate, cellCounter + 1)) != null)
            {
                cellCounter++;
            }

            if (cellCounter > 0)
            {

                cellPlaces = new Canvas[cellCounter];
                cellWindows = new CellWindowBase[cellCounter];

                for (int i = 0; i < cellCounter; i++)
                {
                    cellPlaces[i] = ctrl.FindName(string.Format(cellPlaceTemplate, i + 1)) as Canvas;
                    // A name that exists but is not a Canvas yields null from the as-cast and
                    // throws.
                    if (cellPlaces[i] == null)
                    {
                        throw new System.InvalidOperationException("There is no <Canvas x:Name='" + cellPlaceTemplate + "' /> element.");
                    }
                    cellWindows[i] = new CellWindowBase();
                }
            }
        }
    }
}
