/*
 * Keeps two coin balances in ValPlayerPrefs: real coins under COINS, and promised coins awarded
 * but not yet delivered under PROMISED_COINS. TransferPromised moves promised coins into real
 * ones. Each change to real coins invokes realValueUpdated with the stored value.
 */
using UnityEngine;

public class CoinManager {

	public static RealValueUpdated realValueUpdated;

	public static int GetTotal() {
		return GetReal() + GetPromised();
	}

	public static void Spend( int value ){
		SetReal(GetReal() - value );
	}

	static CoinManager() {
		// On first use of the class, every promised coin left in storage is moved into real coins.
		TransferPromised( GetPromised() );
	}

	public static int GetReal(){
		int real = ValPlayerPrefs.GetInt( "COINS" );
		return real;
	}

	public static void AddReal( int value ){
		SetReal( GetReal()+value );
	}

	private static void SetReal( int value ){
		// Balances never go below 0. Spending more than is held leaves 0.
		int real = Mathf.Clamp( value, 0, int.MaxValue );
		ValPlayerPrefs.SetInt( "COINS", real );
		if( realValueUpdated != null ){
			realValueUpdated.Invoke(GetReal());
		}
	}

	public static int GetPromised(){
		return ValPlayerPrefs.GetInt( "PROMISED_COINS", 0 );
	}

	public static void AddPromised( int value ){
		SetPromised( GetPromised()+value );
	}

	private static void SetPromised( int value ){
		int promised = Mathf.Clamp( value, 0, int.MaxValue );
		ValPlayerPrefs.SetInt( "PROMISED_COINS", promised );
	}

	public static void TransferPromised( int value ){
		int promised = GetPromised();
		// Only up to the promised balance moves. With 30 promised, TransferPromised(50) moves 30.
		// A negative request moves 0.
		int v = Mathf.Clamp( value, 0, promised );
		SetPromised( promised - v );
		AddReal( v );
	}

	public delegate void RealValueUpdated( int realValue );
}
