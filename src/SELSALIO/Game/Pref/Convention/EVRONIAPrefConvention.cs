/*
 * Drives the rules screen for setting up a card game. It labels the rule controls, loads a
 * VELDETOPrefConvention model of defaults into the shared m_model, copies that model into the
 * controls, and writes each user choice back to the model. onAwake sets the texts and the fixed
 * option values. onCreate builds and loads the model, and onStart fills the price dropdown and the
 * pulya lengths from it and then syncs every selection. doUpdateGameControls selects each group
 * from the model and disables the options the current game type does not allow. A game type change
 * reloads that type's defaults and refreshes the controls after a short delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Models;

namespace SELSALIO.Game.Pref.Convention
{
/// <summary>
/// Пьющий вист
/// Параметры партии
/// </summary>
public class EVRONIAPrefConvention : EVRONIAGameConvention
{
   /// <summary>
   /// Label above the whist price dropdown; its text is set in onStart only when the dropdown is
   /// present.
   /// </summary>
   [SerializeField]
   protected Text  m_whistPriceTitle;

   /// <summary>
   /// Display strings for the whist price dropdown, built in onStart from the model's price list,
   /// one per entry and in the same order, so a dropdown index is also an index into the model's
   /// list.
   /// </summary>
   [HideInInspector]
   public List<string>  m_whistPriceList;

   [SerializeField]
   protected Dropdown   m_whistPriceDropdown;

   [SerializeField]
   protected Text  m_gameTypeTitle;    // Текст для типа игры

   /// <summary>
   /// Three options labelled in onAwake; onGameTypeChange parses the selected value into the
   /// model's game type, which doUpdateGameControls compares with 1, 2 and 3.
   /// </summary>
   [SerializeField]                    // Выбор типа игры
   protected EVRONIASelectableGroup m_gameTypeSelectableGroup;

   [SerializeField]
   protected Text  m_pulyaDlinaTitle;  // Текст для длины пули

   /// <summary>
   /// Options are filled in onStart from the model's length list, with text and value both set to
   /// the length itself.
   /// </summary>
   [SerializeField]                    // Выбор длины пули
   protected EVRONIASelectableGroup m_pulyaDlinaSelectableGroup;

   [SerializeField]
   protected Text  m_raspasyProgressTitle; // Текст для раcпас в прикуп

   /// <summary>
   /// Five display strings built in onAwake: a localized "no" entry followed by four digit triples;
   /// each option's value is its index here, 0 to 4.
   /// </summary>
   [HideInInspector]
   public List<string> m_raspasyProgressList;

   [SerializeField]                    // Выбор раcпас в прикуп
   protected EVRONIASelectableGroup m_raspasyProgressSelectableGroup;

   [SerializeField]
   protected Text  m_raspasyExitTitle; // Текст для раcпас с выходом на

   /// <summary>
   /// Three display strings; unlike the progress list, each option's value is its index plus one, 1
   /// to 3, and the model's m_raspasyExit holds that value.
   /// </summary>
   [HideInInspector]
   public List<string>  m_raspasyExitList;   // Выбор раcпас с выходом на

   [SerializeField]
   protected EVRONIASelectableGroup m_raspasyExitSelectableGroup;

   [SerializeField]
   protected Text  m_whist10Title;     // Текст для 10 при вистах

   /// <summary>
   /// Two-option group where index 0 means true in the model and index 1 false, the same mapping
   /// used by every yes/no group below.
   /// </summary>
   [SerializeField]                    // Выбор 10 при вистах
   protected EVRONIASelectableGroup m_whist10SelectableGroup;

   [SerializeField]
   protected Text  m_stalingradTitle;  // Текст для правила 601

   /// <summary>
   /// Stays interactable for every game type; doUpdateGameControls only selects it.
   /// </summary>
   [SerializeField]                    // Выбор правила 601
   protected EVRONIASelectableGroup m_stalingradSelectableGroup;

   [SerializeField]
   protected Text  m_exitWithout3Title;// Текст для выход без 3-х

   [SerializeField]                    // Выбор выход без 3-х
   protected EVRONIASelectableGroup m_exitWithout3SelectableGroup;

   [SerializeField]
   protected Text  m_noWhistRaspasyExitTitle;// Текст для нет висту и на распасах нет мести

   [SerializeField]                    // Выбор нет висту и на распасах нет мести
   protected EVRONIASelectableGroup m_noWhistRaspasyExitSelectableGroup;

   [SerializeField]
   protected Text  m_bonusForPrikupTitle;// Текст для бонус за прикуп

   [SerializeField]                    // Выбор бонус за прикуп
   protected EVRONIASelectableGroup m_bonusForPrikupSelectableGroup;

   [SerializeField]
   protected Text  m_raspasySlideTitle;// Текст для распасы-скользячие

   /// <summary>
   /// Shown locked: doUpdateGameControls leaves only the option matching the model interactable, so
   /// the user cannot change it here.
   /// </summary>
   [SerializeField]                    // Выбор распасы-скользячие
   protected EVRONIASelectableGroup m_raspasySlideSelectableGroup;

   [SerializeField]
   protected Text  m_passPassWhistTitle;// Текст для пас-пас-висту

   [SerializeField]                    // Выбор пас-пас-висту
   protected EVRONIASelectableGroup m_passPassWhistSelectableGroup;

   [SerializeField]
   protected Text  m_firstTurnVsvetluyTitle;// Текст для первый ход в вестлый

   /// <summary>
   /// Both options stay enabled for every game type.
   /// </summary>
   [SerializeField]                    // Выбор первого хода в вестлый
   protected EVRONIASelectableGroup m_firstTurnVsvetluySelectableGroup;

   //~: Constructors

   ///
   /// Protected stub constructor
   ///
   protected EVRONIAPrefConvention()
      : base()
   {
   }

   //:~ Constructors

   //~: EVRONIAActor preferences

   ///
   /// On awake
   ///
   protected override void onAwake()
   {
      // Base awake runs first, before the group labels are written.
      base.onAwake();

      // Тип игры
      m_gameTypeTitle.text = localizable( "pref.convention.game_type" ); 

      // Only labels are set for the three game type options here; onGameTypeChange reads their
      // values, which this method does not assign.
      m_gameTypeSelectableGroup.getSelectable(0).text = localizable( "pref.convention.sochi" );
      m_gameTypeSelectableGroup.getSelectable(1).text = localizable( "pref.convention.piter" );
      m_gameTypeSelectableGroup.getSelectable(2).text = localizable( "pref.convention.rostov" );

      // Длина пули 
      m_pulyaDlinaTitle.text = localizable( "pref.convention.dlina_puli" );

      // Распасы-прогресс
      m_raspasyProgressTitle.text = localizable( "pref.convention.raspasy_progress" ); 

      // Rebuilt on each awake; it must not have more entries than the group has selectables, since
      // index i addresses selectable i.
      m_raspasyProgressList = new List<string>();
      m_raspasyProgressList.Add( localizable( "pref.convention.raspasy_progress_no" ) );
      m_raspasyProgressList.Add( "1,2,3" );
      m_raspasyProgressList.Add( "2,4,6" );
      m_raspasyProgressList.Add( "2,4,8" );
      m_raspasyProgressList.Add( "2,2,2" );
      for( int i = 0; i < m_raspasyProgressList.Count; ++i )
      {
         m_raspasyProgressSelectableGroup.getSelectable(i).text = m_raspasyProgressList[i].ToString();
         // The value is the position, so selecting "2,4,6" stores 2 in the model, and
         // doUpdateGameControls finds the option again by that same string.
         m_raspasyProgressSelectableGroup.getSelectable(i).m_value = i.ToString();
      }

      // Распасы-выход
      m_raspasyExitTitle.text = localizable( "pref.convention.raspasy_exit" ); 

      m_raspasyExitList = new List<string>();
      m_raspasyExitList.Add( "6,6,6" );
      m_raspasyExitList.Add( "6,7,7" );
      m_raspasyExitList.Add( "6,7,8" );
      for( int i = 0; i < m_raspasyExitList.Count; ++i )
      {
         m_raspasyExitSelectableGroup.getSelectable(i).text = m_raspasyExitList[i].ToString();
         // Shifted by one: "6,6,6" carries value "1" and "6,7,8" carries "3", so the model's exit
         // number and the list index differ by one.
         m_raspasyExitSelectableGroup.getSelectable(i).m_value = (i+1).ToString();
      }

      // 10 при вистах
      m_whist10Title.text = localizable( "pref.convention.whist10" ); 

      // Index 0 gets the yes label: the handlers below store selectedIndex() == 0 as true, and
      // doUpdateGameControls maps true back to 0.
      m_whist10SelectableGroup.getSelectable(0).text = localizable( "pref.convention.whist10_yes" );
      m_whist10SelectableGroup.getSelectable(1).text = localizable( "pref.convention.whist10_no" );

      // Правило 601
      m_stalingradTitle.text = localizable( "pref.convention.stalingrad" ); 

      m_stalingradSelectableGroup.getSelectable(0).text = localizable( "pref.convention.stalingrad_yes" );
      m_stalingradSelectableGroup.getSelectable(1).text = localizable( "pref.convention.stalingrad_no" );

      // Выход без "3"
      m_exitWithout3Title.text = localizable( "pref.convention.exit_without3" ); 

      m_exitWithout3SelectableGroup.getSelectable(0).text = localizable( "pref.convention.exit_without3_yes" );
      m_exitWithout3SelectableGroup.getSelectable(1).text = localizable( "pref.convention.exit_without3_no" );

      // Если нет - висту, и на распасах нет мести
      m_noWhistRaspasyExitTitle.text = localizable( "pref.convention.no_whist_raspasy_exit" ); 

      m_noWhistRaspasyExitSelectableGroup.getSelectable(0).text = localizable( "pref.convention.no_whist_raspasy_exit_yes" );
      m_noWhistRaspasyExitSelectableGroup.getSelectable(1).text = localizable( "pref.convention.no_whist_raspasy_exit_no" );

      // Бонус за прикуп
      m_bonusForPrikupTitle.text = localizable( "pref.convention.bonus_for_prikup" ); 

      m_bonusForPrikupSelectableGroup.getSelectable(0).text = localizable( "pref.convention.bonus_for_prikup_yes" );
      m_bonusForPrikupSelectableGroup.getSelectable(1).text = localizable( "pref.convention.bonus_for_prikup_no" );

      // Распасы-скользячие
      m_raspasySlideTitle.text = localizable( "pref.convention.raspasy_skolzyachie" ); 

      m_raspasySlideSelectableGroup.getSelectable(0).text = localizable( "pref.convention.raspasy_skolzyachie_yes" );
      m_raspasySlideSelectableGroup.getSelectable(1).text = localizable( "pref.convention.raspasy_skolzyachie_no" );

      // Пас-пас-висту
      m_passPassWhistTitle.text = localizable( "pref.convention.pass_pass_whist" ); 

      m_passPassWhistSelectableGroup.getSelectable(0).text = localizable( "pref.convention.pass_pass_whist_yes" );
      m_passPassWhistSelectableGroup.getSelectable(1).text = localizable( "pref.convention.pass_pass_whist_no" );

      // Первый ход в вестлый
      m_firstTurnVsvetluyTitle.text = localizable( "pref.convention.first_turn_in_light" ); 

      m_firstTurnVsvetluySelectableGroup.getSelectable(0).text = localizable( "pref.convention.first_turn_in_light_yes" );
      m_firstTurnVsvetluySelectableGroup.getSelectable(1).text = localizable( "pref.convention.first_turn_in_light_no" );
   }

   ///
   /// On create
   ///
   protected override void onCreate()
   {
      // Base creation runs before the model is built from m_adapter's game handle.
      base.onCreate();

      // Load model
      VELDETOPrefConvention model = new VELDETOPrefConvention( m_adapter.gameHandle() );
      // If the defaults fail to load, m_model is left unassigned; onStart and the toggle change
      // handlers return early on the null check (the dropdown handlers do not check).
      if( !model.loadDefault() )
         return;
      // m_model is assigned here only when loadDefault has succeeded.
      m_model = model;
   }

   ///
   /// On start
   ///
   protected override void onStart()
   {
      base.onStart();

      // m_model is null when the defaults failed to load, and the cast yields null if it holds
      // another convention type; in either case nothing is filled.
      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      if( model == null )
         return;

      // Fill bets
      m_whistPriceList = new List<string>();
      for( int i = 0; i < model.m_whistPriceList.Count; ++i )
      {
         // Prices are stored scaled by 100 and shown as decimals; for example 250 becomes "2.5"
         // and 100 becomes "1".
         m_whistPriceList.Add( ( model.m_whistPriceList[i] / 100f ).ToString() );
      }

      // Without the dropdown in the scene, its title label is left unset as well.
      if( m_whistPriceDropdown != null )
      {
         m_whistPriceDropdown.ClearOptions();
         m_whistPriceDropdown.AddOptions( m_whistPriceList );

         // Integer division of the total bet by the chip count gives the per-chip price; for
         // example a bet of 2000 with 400 chips gives 5, and that price's position in the model's
         // list is then selected.
         int price = m_model.m_bet / m_model.m_chipCount;
         m_whistPriceDropdown.value = model.m_whistPriceList.IndexOf( price );
         m_whistPriceDropdown.RefreshShownValue();
         m_whistPriceTitle.text = localizable( "pref.convention.whist_price" );     
      }

      // Fill pulya lengths
      for( int i = 0; i < model.m_pulyaDlinaList.Count; ++i )
      {
         // Text and value are the same number, so onPulyaDlinaChange parses the length itself back
         // into the model, and doUpdateGameControls selects by the model's length.
         m_pulyaDlinaSelectableGroup.getSelectable( i ).text = model.m_pulyaDlinaList[i].ToString();
         m_pulyaDlinaSelectableGroup.getSelectable( i ).m_value = model.m_pulyaDlinaList[i].ToString();
      }
      
      // Runs only after all option lists are filled, so setSelected can find the model values
      // among them.
      updateGameControlsInstant();
   }

   ///
   /// Update from model
   ///
   private void updateGameControlsInstant()
   {
      // Immediate refresh, used by onStart.
      doUpdateGameControls();
   }

   ///
   /// Update from model
   ///
   private System.Collections.IEnumerator updateGameControlsDelay( float delay )
   {
      // Waits the given seconds before refreshing; onGameTypeChange starts it with 0.1 s.
      yield return new WaitForSeconds( delay );

      doUpdateGameControls();
   }

   ///
   /// Update from model
   ///
   private void doUpdateGameControls()
   {
      // No null check here: both callers test the model or m_model for null before reaching this
      // method.
      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;

      // Game type
      m_gameTypeSelectableGroup.setSelected( model.m_gameType.ToString() );

      // Pulya dlina
      m_pulyaDlinaSelectableGroup.setSelected( model.m_pulyaDlina.ToString() );

      // Raspasy progress
      m_raspasyProgressSelectableGroup.setInteractable( false );

      // Each ruled group follows the same steps: disable all options, re-enable the ones this game
      // type allows, then select the model value. Type 1 allows "no" and "1,2,3", type 2 allows
      // "2,4,6" and "2,4,8", and type 3 allows only "2,2,2"; any other type leaves every option
      // disabled.
      if( model.m_gameType == 1 ) // Piter
      {
         m_raspasyProgressSelectableGroup.getSelectable( 0 ).interactable = true; // no
         m_raspasyProgressSelectableGroup.getSelectable( 1 ).interactable = true; // 123
      }
      else if( model.m_gameType == 2 ) // Rostov
      {
         m_raspasyProgressSelectableGroup.getSelectable( 2 ).interactable = true; // 246
         m_raspasyProgressSelectableGroup.getSelectable( 3 ).interactable = true; // 248
      }
      else if( model.m_gameType == 3 ) // Test
      {
         m_raspasyProgressSelectableGroup.getSelectable( 4 ).interactable = true; // 222
      }
      // The selection is made after the interactability step, using the index string stored in the
      // model.
      m_raspasyProgressSelectableGroup.setSelected( model.m_raspasyProgress.ToString() );

      // Raspasy exit
      m_raspasyExitSelectableGroup.setInteractable( false );

      // Type 1 allows exits 666 and 677, type 2 allows 677 and 678, and type 3 allows only 666;
      // the selection then uses the model's one-based value.
      if( model.m_gameType == 1 ) // Piter
      {
         m_raspasyExitSelectableGroup.getSelectable( 0 ).interactable = true; // 666
         m_raspasyExitSelectableGroup.getSelectable( 1 ).interactable = true; // 677
      }
      else if( model.m_gameType == 2 ) // Rostov
      {
         m_raspasyExitSelectableGroup.getSelectable( 1 ).interactable = true; // 677
         m_raspasyExitSelectableGroup.getSelectable( 2 ).interactable = true; // 678
      }
      else if( model.m_gameType == 3 ) // Test
      {
         m_raspasyExitSelectableGroup.getSelectable( 0 ).interactable = true; // 666
      }
      m_raspasyExitSelectableGroup.setSelected( model.m_raspasyExit.ToString() );

      // 10 при вистах
      m_whist10SelectableGroup.setInteractable( true );

      int index2 = model.m_whist10 ? 0 : 1;

      // For type 2 the group is locked: only the option matching the model stays enabled, so the
      // value loaded by changeDefault cannot be changed here.
      if( model.m_gameType == 2 ) // Rostov
      {
         m_whist10SelectableGroup.setInteractable( false );
         m_whist10SelectableGroup.getSelectable( index2 ).interactable = true;
      }
      m_whist10SelectableGroup.setSelected( index2 );

      // Правило 601
      m_stalingradSelectableGroup.setSelected( model.m_stalingrad ? 0 : 1 );

      // Выход без "3"
      m_exitWithout3SelectableGroup.setInteractable( true );

      int index5 = model.m_exitWithout3 ? 0 : 1;

      // Types 2 and 3 lock this choice to the model's value in the same way, while other types
      // leave both options free.
      if( model.m_gameType == 2 || model.m_gameType == 3 )   // Rostov, Test
      {
         m_exitWithout3SelectableGroup.setInteractable( false );
         m_exitWithout3SelectableGroup.getSelectable( index5 ).interactable = true;
      }
      m_exitWithout3SelectableGroup.setSelected( index5 );

      // Если нет - висту, и на распасах нет мести
      m_noWhistRaspasyExitSelectableGroup.setInteractable( true );

      int index6 = model.m_noWhistRaspasyExit ? 0 : 1;

      // Only type 3 locks this choice.
      if( model.m_gameType == 3 ) // Test
      {
         m_noWhistRaspasyExitSelectableGroup.setInteractable( false );
         m_noWhistRaspasyExitSelectableGroup.getSelectable( index6 ).interactable = true;
      }
      m_noWhistRaspasyExitSelectableGroup.setSelected( index6 );

      // Бонус за прикуп
      m_bonusForPrikupSelectableGroup.setInteractable( true );

      int index7 = model.m_bonusForPrikup ? 0 : 1;

      // Only type 1 locks the prikup bonus choice.
      if( model.m_gameType == 1 ) // Piter
      {
         m_bonusForPrikupSelectableGroup.setInteractable( false );
         m_bonusForPrikupSelectableGroup.getSelectable( index7 ).interactable = true;
      }
      m_bonusForPrikupSelectableGroup.setSelected( index7 );

      // Распасы-скользячие
      m_raspasySlideSelectableGroup.setInteractable( false );

      int index8 = model.m_raspasySlide ? 0 : 1;

      // Locked for every game type: the single enabled option is the one matching the model.
      m_raspasySlideSelectableGroup.getSelectable( index8 ).interactable = true;
      m_raspasySlideSelectableGroup.setSelected( index8 );

      // Пас-пас-висту
      m_passPassWhistSelectableGroup.setInteractable( false );

      int index9 = model.m_passPassWhist ? 0 : 1;

      // Locked in the same way for every game type.
      m_passPassWhistSelectableGroup.getSelectable( index9 ).interactable = true;
      m_passPassWhistSelectableGroup.setSelected( index9 );

      // Первый ход в вестлый
      m_firstTurnVsvetluySelectableGroup.setInteractable( true );

      m_firstTurnVsvetluySelectableGroup.setSelected( model.m_firstTurnVsvetluy ? 0 : 1 );
   }

   //:~ EVRONIAActor preferences

   //~: EVRONIAPrefConvention handlers 

   ///
   /// On bet dropdown value changed
   ///
   public void onBetChange( int num )
   {
      // num indexes the model's bet list, so the bet dropdown's options must follow that list's
      // order.
      int bet = m_model.m_betsList[ num ];
      m_model.m_bet = bet;
      // Per-chip price by integer division; for example a bet of 1000 over 400 chips gives 2, and
      // a zero chip count gives 0 instead of dividing.
      m_model.m_chipPrice = m_model.m_chipCount > 0 ? m_model.m_bet / m_model.m_chipCount : 0;

      // Moves the whist price dropdown to the same index, which relies on the bet list and the
      // whist price list lining up entry for entry.
      m_whistPriceDropdown.value = num;
      m_whistPriceDropdown.RefreshShownValue();

      // Creation is allowed only while the bet does not exceed the session balance.
      m_createButton.interactable = m_model.m_bet <= LGApplication.app().session().balance();
   }

   ///
   /// On whist price dropdown value changed
   ///
   public void onWhistPriceChange( int num )
   {
      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      // Works in reverse: the chosen per-chip price times the chip count gives the bet; for
      // example a price of 5 with 400 chips gives 2000.
      int chipPrice = model.m_whistPriceList[ num ];
      m_model.m_chipPrice = chipPrice;
      m_model.m_bet = m_model.m_chipCount * chipPrice;

      // Mirrors onBetChange by moving the bet dropdown to the same index.
      m_betDropdown.value = num;
      m_betDropdown.RefreshShownValue();

      m_createButton.interactable = m_model.m_bet <= LGApplication.app().session().balance();
   }

   ///
   /// On game type selection method
   ///
   public void onGameTypeChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      // The selected option's value string becomes the game type, and changeDefault then rewrites
      // the model's rules for that type.
      model.m_gameType = m_gameTypeSelectableGroup.selectedValue().stringToInt();
      model.changeDefault( model.m_gameType );

      // The controls are resynced to the new defaults through a coroutine after 0.1 s, not at
      // once.
      StartCoroutine( updateGameControlsDelay( 0.1f ) );
   }

   ///
   /// On pulya dlina selection
   ///
   public void onPulyaDlinaChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      // The selected value is the length itself, as set in onStart.
      model.m_pulyaDlina = m_pulyaDlinaSelectableGroup.selectedValue().stringToInt();
   }

   ///
   /// On raspasy progress selection method
   ///
   public void onRaspasyProgressChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      // Stores the option's position, 0 to 4.
      model.m_raspasyProgress = m_raspasyProgressSelectableGroup.selectedValue().stringToInt();
   }

   ///
   /// On raspasy exit selection method
   ///
   public void onRaspasyExitChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      // Stores the one-based value, 1 to 3.
      model.m_raspasyExit = m_raspasyExitSelectableGroup.selectedValue().stringToInt();
   }

   ///
   /// On if whist10 selection method
   ///
   public void onWhist10Change( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      // The bool argument is unused; the group's selected index decides the value, with 0 meaning
      // yes.
      model.m_whist10 = ( m_whist10SelectableGroup.selectedIndex() == 0 );
   }

   ///
   /// On if stalingrad selection method
   ///
   public void onStalingradChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      model.m_stalingrad = ( m_stalingradSelectableGroup.selectedIndex() == 0 );
   }

   ///
   /// On if exit without 3  selection method
   ///
   public void onExitWithout3Change( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      model.m_exitWithout3 = ( m_exitWithout3SelectableGroup.selectedIndex() == 0 );
   }

   ///
   /// On if no whist raspasy exit selection method
   ///
   public void onNoWhistRaspasyExitChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      model.m_noWhistRaspasyExit = ( m_noWhistRaspasyExitSelectableGroup.selectedIndex() == 0 );
   }

   ///
   /// On if bonus for prikup selection method
   ///
   public void onBonusForPrikupChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      model.m_bonusForPrikup = ( m_bonusForPrikupSelectableGroup.selectedIndex() == 0 );
   }

   ///
   /// On if raspasy slide selection method
   ///
   public void onRaspasySlideChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      model.m_raspasySlide = ( m_raspasySlideSelectableGroup.selectedIndex() == 0 );
   }

   ///
   /// On if pass pass whist selection method
   ///
   public void onPassPassWhistChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      model.m_passPassWhist = ( m_passPassWhistSelectableGroup.selectedIndex() == 0 );
   }

   ///
   /// On if first turn in vsvetluy selection method
   ///
   public void onFirstTurnVsvetluyChange( bool b )
   {
      // Not selected
      if( m_model == null )
         return;

      VELDETOPrefConvention model = m_model as VELDETOPrefConvention;
      // Uses the same index-to-bool mapping as the other yes/no handlers; this group is never
      // locked, so any choice reaches the model.
      model.m_firstTurnVsvetluy = ( m_firstTurnVsvetluySelectableGroup.selectedIndex() == 0 );
   }

   //:~ EVRONIAPrefConvention handlers 
};
}
