using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Tallenex.PELVOLOR.DorroTra.ClassifierAPI;
using Tallenex.PELVOLOR.DorroTra.SyncApi;
using Tallenex.PELVOLOR.DorroTra.SyncApi.DTO.Imports;
using Tallenex.PELVOLOR.InfiniSync.Core.Interfaces;
using Tallenex.PELVOLOR.InfiniSync.Core.Utils;

namespace Tallenex.PELVOLOR.InfiniSync.Core.Models
{
    /// <summary>
    /// What the sync screens share: the server and project, the sync service's client once logged
    /// in, the classifier service's client, the project's classification tables and system types,
    /// and the host's settings.
    /// </summary>
    public class SyncState : ChangingModel
    {
        private ObservableCollection<ClassifierTableModel> _classifiers = new ObservableCollection<ClassifierTableModel>();
        private bool _isConnected;

        /// <summary>The sync service's address (api) and its web app's (app, ending in "/").</summary>
        public class Server
        {
            public string api;
            public string app;
        }

        public class ProjectInfo
        {
            public string Id { get; set; }
            public string Name { get; set; }
        }

        public Server CurrentServer { get; set; }

        public ProjectInfo Project { get; set; }

        public AppPlatform Platform { get; set; }

        public ICqrsInterface SyncApi { get; set; }

        /// <summary>The classifier service's client, from the classifier login.</summary>
        public Api ClassifierApi { get; set; }

        public IMappingBehaviour MapBehaviour { get; set; }

        public ObservableCollection<ClassifierTableModel> Classifiers
        {
            get => _classifiers;
            set
            {
                _classifiers = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<SystemTypeDto> SystemTypes { get; set; } = new ObservableCollection<SystemTypeDto>();

        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                _isConnected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Whether choosing a class or system selects its elements in the model.</summary>
        public bool ModelSelectionEnabled { get; set; }

        /// <summary>Whether the model view zooms to what a system selection selected.</summary>
        public bool ModelInstaZoomEnabled { get; set; }

        /// <summary>The host's main window, the owner of the dialogs.</summary>
        public IntPtr RootWindow { get; set; }

        /// <summary>
        /// Logs in at CurrentServer.api; on success SyncApi is the service's client, the state is
        /// connected and the project's classification tables are loaded. A refused login leaves
        /// the state as it was and returns false.
        /// </summary>
        public bool Login(string email, string key)
        {
            SyncApiClient client = SyncApiClient.Login(CurrentServer.api, email, key);
            if (client == null) return false;
            SyncApi = client;
            IsConnected = true;
            LoadClassifiers();
            return true;
        }

        /// <summary>Replaces Classifiers with the project's classification tables as the sync service holds them.</summary>
        public void LoadClassifiers()
        {
            var tables = SyncApi.Query<List<ClassificationTablesDto>>(QueryFactory.GetClassificationSystems(Project.Id));

            Classifiers = new ObservableCollection<ClassifierTableModel>(
                tables.Select(x => new ClassifierTableModel()
                {
                    ID = x.CassifierID,
                    TableName = x.TableName,
                    SystemId = x.SystemId,
                    TableId = x.TableId,
                    SystemName = x.SystemName,
                    Classes = Extentions.NestFlatClasses(x.CassifierID, x.Classes, 1, "0")
                }));
        }
    }
}
