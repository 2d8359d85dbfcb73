using System;
using System.Collections.Generic;
using NBDebug = UnityEngine.Debug;
using UnityEngine;

namespace SELSALIO.Common.Asset
{
	// Essa classe representa um conjunto de asset bundles
	public class LGAssetPack : MonoBehaviour 
	{
		/// <summary>
		/// Nothing in this class assigns this field, so defaultPack() returns whatever other code
		/// places there.
		/// </summary>
		protected static LGAssetPack g_defaultPack;

		

		// Disecrimina se o pacote é o pacote padrão que é acompanhado pelo apk
		public bool m_isDefaultPack;

	
		// Especifica um asset para ser instalado em um tipo de dispositivo
		// m_specific = "phones,pads"
		public string m_specific;

		// Lista de nomes de assets validos nesse pacote
		protected Dictionary<string, string> m_availableAssets;

		// Recupera o pacote de configuração
		public static LGAssetPack defaultPack()
		{
			return LGAssetPack.g_defaultPack;
		}

		// Cria o asset pack
		public virtual void create()
		{
	        // Valida se esse asset pak pode ser construido nesse dispositivo
			if (m_specific.Contains("phone") && !LGApplication.app().isPhone())
			{
				return;
			}

			if (m_specific.Contains("pad") && !LGApplication.app().isPad())
			{
				return;
			}

			if (m_specific.Contains("pc") && !LGApplication.app().isPc())
			{
				return;
			}

			// Carrega o asset pack
			load();

			// Se for o pacote padrão todos os assets estão disponiveis
			if (m_isDefaultPack)
			{
				return;
			}

			// Cria o pack apartir dos dados do asset pack
            unpackAllAssets();
        }

		// Configura os dados do pacote
		public virtual void config(LGData data)
		{
			// Conta o numero de bundles presentes no pacote
			for (int i = 0; i < data.nodeCount(); i++)
			{
				// Recupera os dados de configuração do asset
				LGData node = data.node(i);

				// Recupera o nome dos assets empacontados no bundle
				for (int j = 0; j < node.attrCount(); j++)
				{
					// Each attribute is an asset name that maps to its node's bundle name. Adding
					// a name twice throws, and m_availableAssets must be created before config
					// runs.
					string attr = node.attr(j);

					// Catela o asset como disponivel
					m_availableAssets.Add(attr, node.name());
				}
			}
		}

		// Verifica se um asset esta disponivel nesse pacote
		// name -> 
		//	para um prefab no resources = "PrefabI-nternal"
        //	para um arquivo = caminho completo do asset
        //	apenas o nome  "flappy"
		// type = tipo de asset

		// Esta rotina pode ser sobrecarregada para que outros pacotes tenham diferentes mecanismos de acesso a assets, 
		// fazendo com que um pacote assuma suas caracteristicas entre as quais pode ser acessados por NAME ,TAG0 ou utilizando outros campos 
		public virtual bool hasAvailableAsset(string name, string type)
		{
			return m_availableAssets.ContainsKey(name);
		}

		// Se o asset esta disponivel  retorna o nome do bundle que o contem
		public virtual string assetName(string name, string type)
		{
			// The indexer throws for unknown names, so check hasAvailableAsset first. The type
			// argument is ignored here.
			return m_availableAssets[name];
		}

		public virtual void awake() 
		{
		}

		// Carrega o asset
		public virtual void load() 
		{
		}

		// Desempacota um asset para o sistema de arquivos
		public virtual void unpackAsset(string asset, string type)
		{
		}
		
		// Desempacota todos os assets para o sistema de arquivos
		public virtual void unpackAllAssets()
		{
		}
	}



}
