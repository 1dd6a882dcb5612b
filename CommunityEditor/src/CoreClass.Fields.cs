/*
 * Holds the state shared by the CoreClass partial files: bound collections, current selections,
 * Visibility flags, the raw container bytes and an array of ReadFile objects. Fields with an
 * initializer here start with it; the rest start null or at their type's default until other code
 * sets them. LocalAppEnv has no field and goes straight to the user settings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Community_Editor.Properties;
using SaveParser;

namespace Community_Editor
{
    /// <summary>
    /// The backing fields of the properties spread over the CoreClass files. Those of CEVersion,
    /// PirateMsg and FacCondition stand with their starting values in CoreClass.Constructor.cs.
    /// </summary>
    public partial class CoreClass : UpdateClass
    {
        /// <summary>
        /// From _facilityList on, these collections start null.
        /// </summary>
        ObservableCollection<CoreItem> _theWalls = new ObservableCollection<CoreItem>(), _theHearts = new ObservableCollection<CoreItem>(), _facilityList, _theInfests, _theDrops, _theDead, _theEncs, _theCars, _acntData, _coreData;
        ObservableCollection<Marker> _wallDots = new ObservableCollection<Marker>(), _heartDots = new ObservableCollection<Marker>(), _infestDots = new ObservableCollection<Marker>(), _mapDots = new ObservableCollection<Marker>(), _carDots = new ObservableCollection<Marker>();
        ObservableCollection<EnclaveClass> _enclaveList = new ObservableCollection<EnclaveClass>();
        CoreItem _skillObj, _itemAmount, _facObj, _encObj, _encBonus, _selectedSection, _mapData, _commData;
        CollectionViewSource _traitView, _survView;
        bool _storeInv = true;
        List<CoreItem> _invenList = new List<CoreItem>();
        ObservableCollection<SaveObject> _gunModList;
        ObservableCollection<ItemClass> _inventoryList = new ObservableCollection<ItemClass>();
        Dictionary<string, string> _itemClassChange;
        string _amountText, _modAddClass, _mapName, _ceTitle, _aboutText;
        /// <summary>
        /// Both arrays start null.
        /// </summary>
        string[] _facModIndex, _accounts;
        /// <summary>
        /// Unassigned, so these start at Visibility.Visible, the enum's zero value.
        /// </summary>
        Visibility _amountVis, _duraVis, _twoBoons, _acntSel, _saveSel, _modSec, _verSel;
        /// <summary>
        /// These five start Hidden.
        /// </summary>
        Visibility _multiStore = Visibility.Hidden, _acntMode = Visibility.Hidden, _advMode = Visibility.Hidden, _pirateMode = Visibility.Hidden, _brokenMode = Visibility.Hidden;
        SaveObject _itemDura, _maxItemDura, _modObj;
        int _modAddCount, _encInd;
        /// <summary>
        /// Four entries, all Hidden at start.
        /// </summary>
        ObservableCollection<Visibility> _buttonShow = new ObservableCollection<Visibility> { Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden };
        byte[] _saveContainer;
        /// <summary>
        /// Five slots, each null until set.
        /// </summary>
        ReadFile[] _buttonData = new ReadFile[5];
        ObservableCollection<string> _subdirs;

        /// <summary>
        /// The LocalApplicationData folder that the store folders are found under. Set at every start.
        /// </summary>
        public string LocalAppEnv { get => Settings.Default.LocaAppData; set => Settings.Default.LocaAppData = value; }
    }
}
