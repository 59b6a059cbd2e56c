/*
 * Creates and tracks child objects from one prefab. spawn takes an object from create, adds it to
 * the front or back of the tracked list, optionally parents it here, trims the list to
 * maxChildCount through check, and then activates it. With reuse set, Start pre-builds
 * maxChildCount inactive copies, and create hands back an inactive or the oldest copy instead of
 * instantiating. Without reuse, trimmed or cleared objects are destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISpawner : MonoBehaviour {
	public GameObject prefab;
	public bool appendToTop;
	/// <summary>
	/// Zero or less means no limit; check and the pool logic act only when it is positive.
	/// </summary>
	public float maxChildCount;
	public bool reuse;

	private List<GameObject> _items = new List<GameObject>();
	
	void Start(){
		if(reuse && maxChildCount > 0){
			for(int i = 0; i < maxChildCount; i++){
				GameObject o = Instantiate(prefab);
				o.transform.SetParent(transform);
				o.SetActive(false);
				_items.Add(o);
			}
		}
	}
		
	public void clear(){
		foreach(GameObject item in _items){
			if(reuse){
				item.SetActive(false);
			} else {
				Destroy(item);
			}
		}
		
		if(!reuse){
			_items.Clear();
		}
	}
	
	public void remove(GameObject item){
		if(!reuse){
			Destroy(item);
			_items.Remove(item);
		} else{
			item.SetActive (false);
		}
	}
	
	public void check(){
		if(maxChildCount > 0){
			// Without reuse, a limit of 3 and items A, B, C: spawning D at the end makes check
			// destroy A.
			while(_items.Count > maxChildCount){
				if(appendToTop){
					remove(_items[_items.Count - 1]);
				} else {
					remove(_items[0]);
				}
			}
		}
	}
	
	public List<GameObject> ToList{
		get{
			return _items;
		}
	}
	
	public List<T> createList<T>() where T : Component{
		List<T> list = new List<T>();
	
		List<GameObject> ls = ToList;		
		
		foreach(GameObject o in ls){
			// Objects lacking T add null, which keeps indices aligned with ToList.
			list.Add(o.GetComponent<T>());
		}
		
		return list;
	}

	public GameObject findInactiveGameObject(){
		foreach(GameObject o in _items){
			if(!o.activeSelf){
				return o;
			}
		}

		return null;
	}

	public GameObject create(){
		if(reuse){
			GameObject invalid = findInactiveGameObject();

			if(invalid == null){				
				// When the pool is full and nothing is free, the oldest entry is taken: the last
				// one when new items go to the front, otherwise the first.
				if(maxChildCount > 0 && _items.Count == maxChildCount){
					if(appendToTop){
						invalid = _items[_items.Count - 1];
					} else {
						invalid = _items[0];
					}
					
					invalid.transform.SetParent(null);
					invalid.SetActive(false);
					_items.Remove(invalid);					
					return invalid;
				}
			} else {
				invalid.transform.SetParent(null);
				_items.Remove(invalid);					
				return invalid;
			}
		}
		
		return Instantiate(prefab);		
	}
		
	public GameObject spawn(bool attach){
		GameObject o = create();
		
		if(o){
			if(appendToTop){
				_items.Insert(0, o);
			} else {
				_items.Add(o);
			}
			
			if(attach){
				o.transform.SetParent(transform);
				o.transform.localScale = Vector3.one;
				// Scale is reset to one and z to zero after reparenting under this UI object.
				o.transform.localPosition = new Vector3(o.transform.localPosition.x, o.transform.localPosition.y, 0);

				if(appendToTop){
					o.transform.SetAsFirstSibling();
				}
			}
			
			check();
			
			o.SetActive(true);
		}
		
		return o;
	}
	
	public List<GameObject> spawnCount(int count, bool attach){
		List<GameObject> items = new List<GameObject>();
		
		for(int i = 0; i < count; i++){
			items.Add(spawn(attach));
		}
		
		return items;
	}
	
	public List<T> spawnCount<T>(int count, bool attach) where T : MonoBehaviour{
		List<T> items = new List<T>();
		
		for(int i = 0; i < count; i++){
			items.Add(spawn<T>(attach));
		}
		
		return items;
	}
	
	public T spawn<T>(bool attach = true) where T : MonoBehaviour{
		GameObject o = spawn(attach);
		
		if(o){
			return o.GetComponent<T>();
		}
		
		return null;
	}

	public T spawn<T>(bool attach, Vector3 at) where T : MonoBehaviour{
		GameObject o = spawn(attach);
		
		if(o){
			o.transform.localPosition = at;
			return o.GetComponent<T>();
		}
		
		return null;
	}
}
