/*
 * Serializable pair of integers holding an item's id and its price.
 */
using System;

[Serializable]
public class StoreData {

	public int id_item;
	public int price_item;
}
