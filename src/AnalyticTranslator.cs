/*
 * Turns score-item counts, levels and stages into analytics event name strings.
 */
using UnityEngine;

public class AnalyticTranslator 
{
	public AnalyticTranslator()
	{
		
	}
	public static string TranslateScoreItem(int scoreItemCount)
	{
		string strEvent = "Score:Target";
		// Thresholds are tested from the top down, exclusive at 1100 and above and inclusive from
		// 700 down. For example, 1100 and 700 both give "Score:Target4", 3701 gives
		// "Score:Target9", and negatives fall to "Score:Target1".
		if ( scoreItemCount >3700){
			strEvent+=9;
		}
		else if ( scoreItemCount >2900){
			strEvent+=8;
		}
		else if ( scoreItemCount >2200){
			strEvent+=7;
		}
		else if ( scoreItemCount >1600){
			strEvent+=6;
		}
		else if ( scoreItemCount >1100){
			strEvent+=5;
		}
		else if ( scoreItemCount >=700){
			strEvent+=4;
		}
		else if ( scoreItemCount >=400){
			strEvent+=3;
		}
		else if ( scoreItemCount >=200){
			strEvent+=2;
		}
		else{
			strEvent+=1;
		}
		return strEvent;
	}
	
	public static string TranslateLevel(int level)
	{
		return "Level:"+level;
	}
	
	public static string TranslateStage(int stage)
	{
		return "Stage:"+stage;
	}

	
}
