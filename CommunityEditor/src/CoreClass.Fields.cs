using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using Community_Editor.Properties;
using SaveParser;

namespace Community_Editor
{
    /// <summary>
    /// The two-letter backing fields of the properties spread over the CoreClass files. Those that
    /// start from another field forward to it, since a field initializer cannot read an instance field.
    /// </summary>
    public partial class CoreClass : UpdateClass
    {
        ObservableCollection<CoreItem> an = new ObservableCollection<CoreItem>(), ap = new ObservableCollection<CoreItem>(), bm, br, bs, bt, bu, bw, cn, co;
        ObservableCollection<Marker> ao = new ObservableCollection<Marker>(), aq = new ObservableCollection<Marker>(), ar = new ObservableCollection<Marker>(), bq = new ObservableCollection<Marker>(), bx = new ObservableCollection<Marker>();
        ObservableCollection<EnclaveClass> at = new ObservableCollection<EnclaveClass>();
        CoreItem au, bd, bl, bz, ca, cp, cq, cr;
        CollectionViewSource av, aw;
        bool ax = true;
        List<CoreItem> ay = new List<CoreItem>();
        ObservableCollection<SaveObject> az;
        ObservableCollection<ItemClass> ba = new ObservableCollection<ItemClass>();
        Dictionary<string, string> bb;
        string bc, bk, bv, cd, cx;
        string cc { get => theUtility; set => theUtility = value; }
        string cy { get => OutpostDataNotFound; set => OutpostDataNotFound = value; }
        string[] bn { get => TheMissions; set => TheMissions = value; }
        string[] bo, ck;
        Visibility be, bh, bp, cf, cg, ch, ci;
        Visibility cj = Visibility.Hidden, cs = Visibility.Hidden, ct = Visibility.Hidden, cu = Visibility.Hidden, cv = Visibility.Hidden;
        SaveObject bf, bg, bi;
        int bj, cb;
        ObservableCollection<Visibility> ce = new ObservableCollection<Visibility> { Visibility.Hidden, Visibility.Hidden, Visibility.Hidden, Visibility.Hidden };
        byte[] cl;
        ReadFile[] cm = new ReadFile[5];
        ObservableCollection<string> cw;

        /// <summary>
        /// The LocalApplicationData folder that the store folders are found under. Set at every start.
        /// </summary>
        public string LocalAppEnv { get => Settings.Default.LocaAppData; set => Settings.Default.LocaAppData = value; }
    }
}
