using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// A game data.
/// using Level, Projectile Data
/// </summary>
public class GameData : MonoBehaviour {

    [Serializable]
    public class EnemyData
    {
        public int      HP;
        public int      id;

        public float    AttackTime;
        public int      RewardGold;
    }

    [Serializable]
    public class LevelData
    {
        public int Level;
        public int BGType;
        public int ModType;
        public int FoodType;
        public float FoodRate;
        public float FoodSpeed;
        public float FoodInteval;
        public int MobHealth;
        public int MobReward;
        public List<int> Mob;

    }
    [Serializable]
    public class ProjectileData
    {
        public string Name;
        public int id;
        public int Score;

        public int EatHeal;

        public int EatDamage;
        public int SkipDamage;
        public int SmashDamage;
    }
    [Serializable]
    public class FrontFoot
    {
        public List<int> Foot;
        public List<int> FootNeed;
        public List<float> Link;
        public List<int> LinkNeed;
        public List<float> LinkDef;
        public List<int> LinkDefNeed;
    }

    [Serializable]
    public class LocaleData
    {
        public List<string> LocaleText;
    }

    [Serializable]
    public class MiniDogAbilityData
    {
        public int ID;
        public int Grade;
        public int Ability;
        public int AbilityValue1;
        public int AbilityValue2;
    }


	// Level Data Table
	public List<LevelData>          LevelDataList;
    public List<ProjectileData>     ProjectileDataList;
    public FrontFoot                FrontFootList;
    public List<int>                HardWork;
    public List<LocaleData>         LocaleList;
    public List<int>                MiniDogExpList;
    public List<MiniDogAbilityData> MiniDogAbilityList;
    // Var (Game Table)
    public static int PROFIT_MAX = 2000000000;
    public static int MOTION_MAX = 20;
    public static int ACHIEVEMENT_MAX = 28;

    public static short MiniDogMax = 11;             // 리스트 갯수.
    public static short MiniDogFoodExp = 125;
    public static short MiniDogGenMax = 30;

    public static int MiniDogGenFoodAmount = 7;
    public static int MiniDogGenRate_3 = 150;
    public static int MiniDogGenRate_2 = 300;

    public static int MiniDogMaxLevel_ExtendAmount = 10;
    public static int MiniDogMaxLevel_1 = 20;   // 레벨 10씩
    public static int MiniDogMaxLevel_2 = 30;
    public static int MiniDogMaxLevel_3 = 40;

    // PLEASE DO NOT EDIT!!
    public static int PLZ_DO_NOT_EDIT_LACK = 1000;
    public static int PLZ_DO_NOT_EDIT_LITTLEDOG = 300;
    public static int PLZ_DO_NOT_EDIT_FOOD = 20;
    public static int PLZ_DO_NOT_EDIT_ANGEL = 1000;
    public static int PLZ_DO_NOT_EDIT_COMBOCHAIN = 100;
    public static int PLZ_DO_NOT_EDIT_GOLDSMALL = 200;
    public static int PLZ_DO_NOT_EDIT_GOLDMEDIUM = 500;
    public static int PLZ_DO_NOT_EDIT_GOLDLARGE = 1000;
    public static int PLZ_DO_NOT_EDIT_GOLDSMALL_AMOUNT = 100000;
    public static int PLZ_DO_NOT_EDIT_GOLDMEDIUM_AMOUNT = 500000;
    public static int PLZ_DO_NOT_EDIT_GOLDLARGE_AMOUNT = 1500000;

    public static int PLZ_DO_NOT_EDIT_FREEGEM_FIRSTPLAY = 50;
    public static int PLZ_DO_NOT_EDIT_FREEGEM_FIRSTVISIT = 50;
    public static int PLZ_DO_NOT_EDIT_FREEGEM_FIRSTSHARE = 50;
    public static int PLZ_DO_NOT_EDIT_FREEGEM_SEEAD = 25;
    public static int PLZ_DO_NOT_EDIT_FREEGEM_SEEADCOMPLETE = 25;
    public static int PLZ_DO_NOT_EDIT_FREEGEM_FIELD = 1;

    public static int PLZ_DO_NOT_EDIT_FREEGEM_MINIDOG_0 = 1;
    public static int PLZ_DO_NOT_EDIT_FREEGEM_MINIDOG_1 = 2;
    public static int PLZ_DO_NOT_EDIT_FREEGEM_MINIDOG_2 = 3;
}
