/*
 * Keeps store product data as a list of product ids plus four dictionaries keyed by id, and
 * reports through the event names below. start posts the product-list event with the observer
 * itself as payload and 0 as the error code. Listeners read whatever the collections hold at that
 * moment. startServices initializes Unity Gaming Services for the production environment.
 */
using Unity.Services.Core;
using Unity.Services.Core.Environments;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Common
{
    public class LGStoreObserver : LGObject
    {
        public const string eventReceiveProductData = "/event/bank/list";
        public const string eventErrorProductData = "/event/bank/error";
        public const string eventPurchaseFinished = "/event/bank/purchase";

        public List<string> m_products;
        public Dictionary<string, string> m_productTitles;
        public Dictionary<string, string> m_descriptions;
        public Dictionary<string, double> m_prices;
        public Dictionary<string, string> m_currencies;

        /// <summary>
        /// All five collections are created empty, so they start out non-null.
        /// </summary>
        public LGStoreObserver()
        {
            m_products = new List<string>();
            m_productTitles = new Dictionary<string, string>();
            m_descriptions = new Dictionary<string, string>();
            m_prices = new Dictionary<string, double>();
            m_currencies = new Dictionary<string, string>();
        }

        public void start(List<string> ids, string project)
        {
            eventSend(eventReceiveProductData, this, 0L);
        }

        public void buyFeature(string featureId)
        {
        }

        public void completeTransaction(string featureId)
        {
        }

        private async void startServices()
        {
            var environment = "production";
            var options = new InitializationOptions().SetEnvironmentName(environment);
            try
            {
              // The empty catch keeps an initialization exception inside this async void method,
              // where it would otherwise escape to the synchronization context.
              await UnityServices.InitializeAsync(options);
            }
            catch (Exception)
            {
              // An error occurred during services initialization.
            }
        }
    }
}
