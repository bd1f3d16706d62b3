using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core.AssetImport.UI.ViewModels
{
    /// <summary>
    /// Observable collection for data binding
    /// </summary>
    /// <typeparam name="T">Collection type</typeparam>
    public class ObservableCollection<T> : List<T>, INotifyPropertyChanged
    {
        /// <summary>
        /// Property changed event for data binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Add item and notify changes
        /// </summary>
        /// <param name="item">Item to add</param>
        public new void Add(T item)
        {
            // Only Add, Remove and Clear are hidden with new. Calls made through a List<T>
            // reference, and methods such as AddRange or Insert, raise no notification.
            base.Add(item);
            // Item[] is the property name binders conventionally watch for indexer changes.
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
        }

        /// <summary>
        /// Remove item and notify changes
        /// </summary>
        /// <param name="item">Item to remove</param>
        public new void Remove(T item)
        {
            // Notifies even when the item was not in the list.
            base.Remove(item);
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
        }

        /// <summary>
        /// Clear all items and notify changes
        /// </summary>
        public new void Clear()
        {
            base.Clear();
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
        }

        /// <summary>
        /// Notify property changed
        /// </summary>
        /// <param name="propertyName">Property name</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// ViewModel for ImportAssetsWindow - handles search, sorting, pagination, and asset import
    /// </summary>
    public class ImportAssetsViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        private readonly IAssetStoreAPI _assetStoreAPI;
        private readonly IAssetImportManager _importManager;
        private readonly int _debounceDelayMs;

        #endregion
        
        /// <summary>
        /// This single instance backs both Assets and AssetsCollection, so UI bound to
        /// AssetsCollection sees every reload.
        /// </summary>
        private readonly ObservableCollection<AssetData> _assets = new ObservableCollection<AssetData>();
        private string _searchQuery = "";
        private string _selectedAssetType = "";
        private string _sortBy = "updated_at";
        private string _sortOrder = "desc";
        private int _currentPage = 1;
        private int _itemsPerPage = 20;
        private AssetData _selectedAsset;
        private int _totalPages;
        private int _totalItems;
        private bool _isLoading;
        private bool _isImporting;
        private string _errorMessage;
        private float _importProgress;
        private CancellationTokenSource _searchCancellationTokenSource;
        private CancellationTokenSource _importCancellationTokenSource;
        private bool _disposed;
        private bool _reloadRequested;
        
        /// <summary>
        /// Available asset types for filtering
        /// </summary>
        public string[] AvailableAssetTypes { get; } = new[] { "", "activity", "model3d", "avatar", "world", "animation" };

        /// <summary>
        /// Available sort options
        /// </summary>
        public string[] AvailableSortOptions { get; } = new[] { "updated_at", "created_at", "name" };

        /// <summary>
        /// Constructor for ImportAssetsViewModel
        /// </summary>
        /// <param name="assetStoreAPI">Asset store API service</param>
        /// <param name="importManager">Asset import manager service</param>
        /// <param name="debounceDelayMs">Debounce delay for search in milliseconds</param>
        public ImportAssetsViewModel(IAssetStoreAPI assetStoreAPI, IAssetImportManager importManager, int debounceDelayMs = 300)
        {
            // Both services are required; only the debounce delay has a default.
            _assetStoreAPI = assetStoreAPI ?? throw new ArgumentNullException(nameof(assetStoreAPI));
            _importManager = importManager ?? throw new ArgumentNullException(nameof(importManager));
            _debounceDelayMs = debounceDelayMs;

            _currentPage = 1;
            _itemsPerPage = 20;
            _sortBy = "updated_at";
            _sortOrder = "desc";
        }

        /// <summary>
        /// List of assets for display
        /// </summary>
        public List<AssetData> Assets
        {
            // Returns a copy. Changing the returned list does not change the view model; bind
            // AssetsCollection to see updates.
            get => _assets.ToList();
            private set
            {
                // Each Clear and Add raises Count and Item[] on the collection, and the Assets
                // notification follows once after the whole list is in place.
                _assets.Clear();
                foreach (var asset in value)
                {
                    _assets.Add(asset);
                }
                OnPropertyChanged(nameof(Assets));
            }
        }
        
        /// <summary>
        /// ObservableCollection for data binding with ListView
        /// Use this for UI components that support collection change notifications
        /// </summary>
        public ObservableCollection<AssetData> AssetsCollection => _assets;

        /// <summary>
        /// Currently selected asset
        /// </summary>
        public AssetData SelectedAsset
        {
            get => _selectedAsset;
            set
            {
                // Raises change notifications even when the same asset is assigned again.
                _selectedAsset = value;
                OnPropertyChanged(nameof(SelectedAsset));
                OnPropertyChanged(nameof(CanImport));
            }
        }

        /// <summary>
        /// Search query with debounce functionality
        /// </summary>
        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // An unchanged query neither notifies nor restarts the debounce.
                if (_searchQuery != value)
                {
                    _searchQuery = value;
                    OnPropertyChanged(nameof(SearchQuery));
                    _ = DebouncedSearchAsync();
                }
            }
        }

        /// <summary>
        /// Selected asset type filter
        /// </summary>
        public string SelectedAssetType
        {
            get => _selectedAssetType;
            set
            {
                if (_selectedAssetType != value)
                {
                    _selectedAssetType = value;
                    OnPropertyChanged(nameof(SelectedAssetType));
                    // The type filter is stored before the page reset, so a load started by the
                    // CurrentPage setter already uses the new filter. The call below then either
                    // loads or asks at the IsLoading guard for one more load.
                    CurrentPage = 1; // Reset to first page
                    _ = LoadAssetsAsync();
                }
            }
        }

        /// <summary>
        /// Sort field
        /// </summary>
        public string SortBy
        {
            get => _sortBy;
            set
            {
                if (_sortBy != value)
                {
                    _sortBy = value;
                    OnPropertyChanged(nameof(SortBy));
                    _ = LoadAssetsAsync();
                }
            }
        }

        /// <summary>
        /// Sort order (asc or desc)
        /// </summary>
        public string SortOrder
        {
            get => _sortOrder;
            set
            {
                if (_sortOrder != value)
                {
                    _sortOrder = value;
                    OnPropertyChanged(nameof(SortOrder));
                    _ = LoadAssetsAsync();
                }
            }
        }

        /// <summary>
        /// Current page number
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // Clamps the page to [1, max(1, TotalPages)]. For example, with TotalPages 5 a
                // value of 7 becomes 5 and 0 becomes 1. With TotalPages 0, as after a failed load,
                // any value becomes 1.
                var validatedValue = Math.Max(1, Math.Min(value, Math.Max(1, TotalPages)));
                // A load starts only when the clamped page differs from the current one. Setting 1
                // while already on page 1 starts nothing, which is why callers that reset the page
                // also call LoadAssetsAsync themselves.
                if (_currentPage != validatedValue)
                {
                    _currentPage = validatedValue;
                    OnPropertyChanged(nameof(CurrentPage));
                    OnPropertyChanged(nameof(CanGoToPreviousPage));
                    OnPropertyChanged(nameof(CanGoToNextPage));
                    _ = LoadAssetsAsync();
                }
            }
        }

        /// <summary>
        /// Items per page
        /// </summary>
        public int ItemsPerPage
        {
            get => _itemsPerPage;
            set
            {
                // Non-positive values and unchanged values are ignored.
                if (_itemsPerPage != value && value > 0)
                {
                    _itemsPerPage = value;
                    // Writes the field directly rather than going through CurrentPage. This skips
                    // the clamp against the old TotalPages and starts only the single load below.
                    _currentPage = 1; // Reset to first page
                    OnPropertyChanged(nameof(ItemsPerPage));
                    OnPropertyChanged(nameof(CurrentPage));
                    OnPropertyChanged(nameof(CanGoToPreviousPage));
                    OnPropertyChanged(nameof(CanGoToNextPage));
                    _ = LoadAssetsAsync();
                }
            }
        }

        /// <summary>
        /// Total pages available
        /// </summary>
        public int TotalPages
        {
            get => _totalPages;
            private set
            {
                // Notifies on every assignment, even when the value is unchanged.
                _totalPages = value;
                OnPropertyChanged(nameof(TotalPages));
                OnPropertyChanged(nameof(CanGoToPreviousPage));
                OnPropertyChanged(nameof(CanGoToNextPage));
            }
        }

        /// <summary>
        /// Total items count
        /// </summary>
        public int TotalItems
        {
            get => _totalItems;
            private set
            {
                _totalItems = value;
                OnPropertyChanged(nameof(TotalItems));
            }
        }

        /// <summary>
        /// Whether assets are currently being loaded
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            private set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                OnPropertyChanged(nameof(CanImport));
            }
        }

        /// <summary>
        /// Whether an asset is currently being imported
        /// </summary>
        public bool IsImporting
        {
            get => _isImporting;
            private set
            {
                _isImporting = value;
                OnPropertyChanged(nameof(IsImporting));
                OnPropertyChanged(nameof(CanImport));
            }
        }

        /// <summary>
        /// Current error message
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            private set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
                OnPropertyChanged(nameof(HasError));
            }
        }

        /// <summary>
        /// Current import progress (0.0 to 1.0)
        /// </summary>
        public float ImportProgress
        {
            get => _importProgress;
            private set
            {
                _importProgress = value;
                OnPropertyChanged(nameof(ImportProgress));
            }
        }

        /// <summary>
        /// Whether there is an error to display
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

        /// <summary>
        /// Whether import button should be enabled
        /// </summary>
        public bool CanImport => SelectedAsset != null && !IsLoading && !IsImporting;

        /// <summary>
        /// Whether previous page can be navigated
        /// </summary>
        public bool CanGoToPreviousPage => CurrentPage > 1;

        /// <summary>
        /// Whether next page can be navigated
        /// </summary>
        public bool CanGoToNextPage => CurrentPage < TotalPages;

        #region Public Methods

        /// <summary>
        /// Load assets from API
        /// </summary>
        /// <returns>Task representing the async operation</returns>
        public async Task LoadAssetsAsync()
        {
            // A call made while a load is in flight asks for one more load, which starts when the
            // current one ends, so the list ends up matching the latest page, sort and filter.
            // IsLoading is set before the first await, so a second call from the same synchronous
            // chain returns here at once.
            if (IsLoading)
            {
                _reloadRequested = true;
                return;
            }

            try
            {
                IsLoading = true;
                ErrorMessage = null;

                var request = new AssetListRequest
                {
                    Page = CurrentPage,
                    PerPage = ItemsPerPage,
                    Search = SearchQuery,
                    AssetType = SelectedAssetType,
                    Sort = SortBy,
                    Order = SortOrder
                };

                var response = await _assetStoreAPI.GetMyAssetsAsync(request);

                Assets = response.assets.ToList();
                TotalPages = response.pagination.total_pages;
                TotalItems = response.pagination.total_count;

                // Clear selected asset if it's not in the current page
                if (SelectedAsset != null && !Assets.Any(a => a.id == SelectedAsset.id))
                {
                    // The selection survives a reload only if an asset with the same id is on the
                    // newly loaded page.
                    SelectedAsset = null;
                }
            }
            catch (Exception ex)
            {
                // On failure the list is emptied and the totals are zeroed. This makes
                // CanGoToNextPage false and clamps later page changes to 1.
                ErrorMessage = $"Failed to load assets: {ex.Message}";
                Assets = new List<AssetData>();
                TotalPages = 0;
                TotalItems = 0;
            }
            finally
            {
                IsLoading = false;
                if (_reloadRequested)
                {
                    _reloadRequested = false;
                    _ = LoadAssetsAsync();
                }
            }
        }

        /// <summary>
        /// Import the currently selected asset using AssetImportManager
        /// </summary>
        /// <param name="targetDirectory">Target directory for import</param>
        /// <returns>Task representing the async operation</returns>
        public async Task ImportSelectedAssetAsync(string targetDirectory)
        {
            if (!CanImport) return;

            try
            {
                // Set before the first await, so CanImport is already false for any re-entrant
                // call, and the guard above rejects it.
                IsImporting = true;
                // Clearing the error here is what lets the finally block tell success from
                // failure.
                ErrorMessage = null;
                ImportProgress = 0f;
                var asset = SelectedAsset;

                // Cancel previous import if running
                _importCancellationTokenSource?.Cancel();
                _importCancellationTokenSource = new CancellationTokenSource();

                // Create progress reporter
                var progress = new Progress<ImportProgress>(p =>
                {
                    // Progress<T> runs this handler on the synchronization context captured when
                    // it was constructed, not on the thread doing the import.
                    ImportProgress = p.TotalProgress;
                });

                // Configure import options
                var importOptions = new ImportFlowOptions
                {
                    ValidateBeforeImport = true,
                    OverwriteExisting = false,
                    DeleteDownloadAfterImport = true
                };

                // Start the import process
                var result = await _importManager.ImportAssetAsync(
                    SelectedAsset.latest_version.download_url.url, 
                    targetDirectory, 
                    importOptions,
                    progress,
                    _importCancellationTokenSource.Token
                );

                // Returning here still runs the finally block. Because ErrorMessage is now set,
                // the progress is reset to 0 there.
                if (!result.Success)
                {
                    ErrorMessage = $"Import failed: {result.Error}";
                    return;
                }

                Debug.Log($"Successfully imported {asset.name} to {targetDirectory}");
                // Kept at 1 after the finally block, because ErrorMessage is still null on this
                // path.
                ImportProgress = 1f; // Import completed successfully
            }
            catch (OperationCanceledException)
            {
                ErrorMessage = "Import was cancelled";
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Import error: {ex.Message}";
            }
            finally
            {
                IsImporting = false;
                
                // Reset progress if there was an error or cancellation
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    ImportProgress = 0f;
                }
                
                // Nulling the source makes CancelImport a no-op once no import is running.
                _importCancellationTokenSource?.Dispose();
                _importCancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Cancel ongoing import operation
        /// </summary>
        public void CancelImport()
        {
            _importCancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Go to next page
        /// </summary>
        public void GoToNextPage()
        {
            if (CanGoToNextPage)
            {
                CurrentPage++;
            }
        }

        /// <summary>
        /// Go to previous page
        /// </summary>
        public void GoToPreviousPage()
        {
            if (CanGoToPreviousPage)
            {
                CurrentPage--;
            }
        }

        /// <summary>
        /// Clear current error
        /// </summary>
        public void ClearError()
        {
            ErrorMessage = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Debounced search to avoid excessive API calls
        /// </summary>
        private async Task DebouncedSearchAsync()
        {
            // Each keystroke cancels the pending wait and restarts it. With the default 300 ms,
            // three characters typed 100 ms apart give one load about 300 ms after the last one.
            _searchCancellationTokenSource?.Cancel();
            _searchCancellationTokenSource = new CancellationTokenSource();

            try
            {
                // Cancellation makes Task.Delay throw TaskCanceledException, which the
                // OperationCanceledException handler below absorbs.
                await Task.Delay(_debounceDelayMs, _searchCancellationTokenSource.Token);
                // If the page changes, the CurrentPage setter has already started a load with the
                // new query, and the next call asks at the IsLoading guard for one more load. If
                // the page was already 1, the next call is the one that loads.
                CurrentPage = 1; // Reset to first page for new search
                await LoadAssetsAsync();
            }
            catch (OperationCanceledException)
            {
                // Search was cancelled by newer search
            }
        }

        /// <summary>
        /// Raise property changed event
        /// </summary>
        /// <param name="propertyName">Property name</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Dispose method
        /// </summary>
        /// <param name="disposing">Whether to dispose managed resources</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Cancelling before disposing stops a pending debounce wait and signals any
                    // running import. The _disposed flag makes repeated calls do nothing.
                    _searchCancellationTokenSource?.Cancel();
                    _searchCancellationTokenSource?.Dispose();
                    _importCancellationTokenSource?.Cancel();
                    _importCancellationTokenSource?.Dispose();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Dispose this ViewModel
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
