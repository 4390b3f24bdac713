/*
 * Holds the shop's products in one static list that every caller shares. A coroutine refills that
 * list by fetching the URL through NWWW and turning each entry of the reply's products array into
 * a new Product, using defaults for missing fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A product of the shop, from /learners/products: {"status":true,"detail":{"products":[{"id","name","price"}]}}.
public class Product
{
	public string id;
	public string name;
	public float price;

	public static List<Product> products = new List<Product>();

	// Fetches the list; a failed request keeps the old one.
	public static IEnumerator GetProductsList(string url, MonoBehaviour runner)
	{
		NWWW.NAsyncCallback onProducts = delegate (bool success, object data, object extra)
		{
			Hashtable reply = data as Hashtable;
			// A reply whose status is false leaves the list as it was, just like a failed request.
			if (!success || !(bool)reply["status"])
				return;
			// The list is cleared before it is refilled, so a repeated fetch replaces the products
			// rather than adding to them.
			products.Clear();
			foreach (Hashtable p in (ArrayList)((Hashtable)reply["detail"])["products"])
			{
				MyUtility.HashTableWrapper t = new MyUtility.HashTableWrapper(p);
				products.Add(new Product { id = t.GetValue("id", string.Empty), name = t.GetValue("name", string.Empty), price = t.GetValue<float>("price", 0) });
			}
		};
		// A caller that yields on this coroutine resumes only after the doWebAsyncAccess coroutine
		// has ended.
		yield return runner.StartCoroutine(NWWW.doWebAsyncAccess(url, onProducts, null, runner));
	}
}
