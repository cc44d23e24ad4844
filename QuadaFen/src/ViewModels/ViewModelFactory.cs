/*
 * Keeps one shared cache of work-order detail view models, keyed by the full name of the requested
 * type and reached through a lazily created static instance. Callers create an entry with the
 * overload that takes a page type and work-order numbers, then fetch it later by type alone. Clear
 * or OnDestroy empties the cache, so the next creating call builds a fresh view model.
 */
using System;
using System.Collections.Generic;

using QuadaFen.Models;

namespace QuadaFen.ViewModels
{
    public class ViewModelFactory
    {
        Dictionary<string, WorkOrderDetailViewModel> dictionary;

        static ViewModelFactory viewModelFactory;

        private ViewModelFactory()
        {
            dictionary = new Dictionary<string, WorkOrderDetailViewModel>(); 
        }

        public static ViewModelFactory Factory
        {
            get
            {
                if (viewModelFactory == null)
                {
                    viewModelFactory = new ViewModelFactory();
                }
                return viewModelFactory;
            }
        }

        public WorkOrderDetailViewModel GetViewModel(System.Type viewModel)
        {
            // Returns only an entry that the creating overload has already stored; asking before
            // that throws.
            if (dictionary.ContainsKey(viewModel.FullName))
            {
                return dictionary[viewModel.FullName];
            }
            else
            {
                throw new System.Exception("BUG: Cannot find ViewModel");
            }
        }

        /// <summary>
        /// On a cache hit the arguments are ignored and the stored view model is returned. A second
        /// call with different work-order numbers still gets the first instance until the cache is
        /// cleared.
        /// </summary>
        public WorkOrderDetailViewModel GetViewModel(Type viewModel, string pageType, string workOrderNo, string workOrderSegmentNo)
        {
            if (dictionary.ContainsKey(viewModel.FullName))
            {
                return dictionary[viewModel.FullName];
            }
            var viewModelInstance = new WorkOrderDetailViewModel(pageType, workOrderNo, workOrderSegmentNo);
            dictionary.Add(viewModel.FullName, viewModelInstance);
            return viewModelInstance;
        }

        public WorkOrderDetailViewModel GetViewModel<T>() where T : WorkOrderDetailViewModel
        {
            return GetViewModel(typeof(T));
        }

        public WorkOrderDetailViewModel GetViewModel<T>(string pageType, string workOrderNo, string workOrderSegmentNo) where T : WorkOrderDetailViewModel
        {
            return GetViewModel(typeof(T), pageType, workOrderNo, workOrderSegmentNo);
        }

        public void Clear()
        {
            dictionary.Clear();
        }

        /// <summary>
        /// Empties the cache but keeps the factory instance. Does nothing if the factory was never
        /// created.
        /// </summary>
        public static void OnDestroy()
        {
            if(viewModelFactory != null)
            {
                viewModelFactory.Clear();
            }
        }
    }
}
