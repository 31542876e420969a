/*
 * Adds nothing to BlocBehaviour's joint flags and Turn.
 */
using UnityEngine;

public class StructureBloc : BlocBehaviour
{
}
