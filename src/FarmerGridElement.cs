using UnityEngine;
using EduUtils.Visual;
using EduUtils.GameUtil;
using RandomizerRules = EduUtils.GameUtil.RandomizerRules;

/// <summary>
/// A class that represents a single element on a FarmerGrid
/// </summary>
[ExecuteInEditMode]
public class FarmerGridElement : MonoBehaviour
{
    /// <summary>
    /// The different types this element can have
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// When the element should be empty
        /// </summary>
        EMPTY,
        /// <summary>
        /// A bad element
        /// </summary>
        BAD,
        /// <summary>
        /// A wheat 'grass' element
        /// </summary>
        WHEAT,

        /// <summary>
        /// Pickable wheat elements
        /// </summary>
        WHEAT_1, WHEAT_2, WHEAT_3, WHEAT_4, WHEAT_5, INVALID
    }

    /// <summary>
    /// A refrence of the ObjectSequence component that represents how element looks
    /// </summary>
    public ObjectSequence elementGraphics;

    /// <summary>
    /// Should the current element be the mower spawn position
    /// </summary>
    public bool isSpawn;

    /// <summary>
    /// The backing field of elementType
    /// </summary>
    public ElementType _elementType;
    /// <summary>
    /// Holds the current type of the element. 
    /// When set, it calls <see cref="renderType"/> to show the changes.
    /// </summary>
    public ElementType elementType
    {
        get => _elementType;
        set
        {
            // Writing through the property renders at once. Writing _elementType directly is only
            // picked up by the next Update.
            _elementType = value;
            renderType();
        }
    }

    /// <summary>
    /// Renders the element when it starts. Since the component runs in edit mode,
    /// Unity calls Start and Update outside of playmode as well, so the element
    /// is rendered in the editor too.
    /// </summary>
    void Start()
    {
        renderType();
    }

    /// <summary>
    /// It renders the properties of an element based on the <see cref="elementType"/>.
    /// After checking what elementType it is, it sets the ObjectSequence's child index to 
    /// relevant visual element.
    /// </summary>
    void renderType()
    {
        // Every type not listed below, including EMPTY and INVALID, falls to the default branch
        // and shows child 9, so the ObjectSequence needs at least ten children.
        switch (elementType)
        {
            case ElementType.BAD:
                // BAD picks one of several looks at random, so each re-render of a BAD element can
                // switch its graphic. Children 0 to 2 are left to this randomizer, and WHEAT
                // starts at 3.
                elementGraphics.setCurrentChildIndex(badGraphicsRandom.getRandom(false));
                break;
            case ElementType.WHEAT:
                elementGraphics.setCurrentChildIndex(3);
                break;
            case ElementType.WHEAT_1:
                elementGraphics.setCurrentChildIndex(4);
                break;
            case ElementType.WHEAT_2:
                elementGraphics.setCurrentChildIndex(5);
                break;
            case ElementType.WHEAT_3:
                elementGraphics.setCurrentChildIndex(6);
                break;
            case ElementType.WHEAT_4:
                elementGraphics.setCurrentChildIndex(7);
                break;
            case ElementType.WHEAT_5:
                elementGraphics.setCurrentChildIndex(8);
                break;
            default:
                elementGraphics.setCurrentChildIndex(9);
                break;
        }
    }

    /// <summary>
    /// Starts as INVALID so the first Update always differs from the stored type and renders once,
    /// even when _elementType was set straight on the field, for example from the inspector.
    /// </summary>
    ElementType oldType = ElementType.INVALID;
    Randomizer badGraphicsRandom = Randomizer.CreateRandomizer<RandomizerRules.SemiRandom>(0, 2, false);
    void Update()
    {
        // Catches changes to the public backing field, which skip the property setter and would
        // otherwise never be rendered.
        if (oldType != _elementType)
        {
            oldType = _elementType;
            renderType();
        }
    }

}
