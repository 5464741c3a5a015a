// Module of FilterOptionComponent: a checkbox's indeterminate state is a DOM property only.
export function setIndeterminateState(isIndeterminate, checkboxId) {
    const checkbox = document.getElementById(checkboxId);
    if (checkbox) checkbox.indeterminate = isIndeterminate;
}
